/*
 * Pulses its scale between 1 and animScale with DOTween while autoAnim is set, restarting on
 * enable and resetting on disable.
 */
using DG.Tweening;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool autoAnim;
    [SerializeField] float animScale = 1.1f;
    [SerializeField] float animTime = 0.4f;

    void OnEnable()
    {
        RefreshButton();
    }

    void OnDisable()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
    }

    public void RefreshButton()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        if (autoAnim && gameObject.activeInHierarchy)
        {
            Pulse();
        }
    }

    void Pulse()
    {
        // Each half lasts animTime, so a default pulse takes 0.8 s; OnComplete calling Pulse loops
        // it until DOKill.
        transform.DOScale(animScale, animTime).SetEase(Ease.InOutSine).OnComplete(() =>
            transform.DOScale(1f, animTime).SetEase(Ease.InOutSine).OnComplete(Pulse));
    }
}
