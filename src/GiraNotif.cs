using UnityEngine;

// The warning at the top of the screen, above where a stone will fall (x01: 0 left edge, 1 right edge).
public class GiraNotif : MonoBehaviour {
    [SerializeField] RectTransform icon;

    public void Appear(float x01) {
        icon.anchoredPosition = new Vector2((x01 - 0.5f) * Screen.width, icon.anchoredPosition.y);
        icon.gameObject.SetActive(true);
    }

    public void Disappear() {
        icon.gameObject.SetActive(false);
    }
}
