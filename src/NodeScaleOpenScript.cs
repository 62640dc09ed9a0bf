using UnityEngine;
using DG.Tweening;

public class NodeScaleOpenScript : MonoBehaviour {

    [SerializeField] private Vector3 openScale = new Vector3(0.9f, 0.9f, 0.9f);
    [SerializeField] private float openSpeed = 0.2f;


    void Awake () {
		
	}
	
	void OnEnable () {
        // Resetting to openScale first makes the pop-in replay on every enable, not just the first
        // one.
        this.transform.localScale = openScale;
        // OutBack overshoots slightly past uniform scale 1 before settling, over openSpeed
        // seconds.
        this.transform.DOScale(1f, openSpeed).SetEase(Ease.OutBack);
        ELBELIA.HMSingleton<ELBELIA.AdsManager>.Instance.CancelAllAds();
    }
}
