/*
 * Pops its object in each time it is enabled, scaling from openScale up to 1 over openSpeed
 * seconds, and plays pop-up sounds through AudioController only when withSound is set.
 */
using UnityEngine;
using DG.Tweening;

public class UIPopUpScript : MonoBehaviour
{
    [SerializeField]
    Vector3 openScale = new Vector3(0.9f, 0.9f, 0.9f);
    [SerializeField]
    float openSpeed = 0.2f;
    [SerializeField]
    Ease ease;
    [SerializeField]
    bool withSound;

    AudioController ac;

    private void Awake()
    {
        // ac is fetched only when withSound is set, and each sound method checks the same flag
        // before using it.
        if (withSound)
        {
            ac = AudioController.instance;
        }
    }

    void OnEnable()
    {
        OpenSound();
        transform.localScale = openScale;
        transform.DOScale(1f, openSpeed).SetEase(ease);
    }

    public void CloseNode()
    {
        CloseSound();
        gameObject.SetActive(false);
    }

    void CloseSound()
    {
        if (withSound)
        {
            ac.PlayPopUpDown();
        }
    }

    void OpenSound()
    {
        if (withSound)
        {
            ac.PlayPopUpUp();
        }
    }

    public void BtnSound()
    {
        if (withSound)
        {
            ac.PlayPlayBtn();
        }
    }
}
