/*
 * The curtain is built on first use: a full-stretch Image child that starts clear and ignores
 * raycasts, so it never blocks input. Each method first stops the running fade; JustClose snaps to
 * black, and OpenSplash and CloseSplash fade over half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The curtain between scenes: closed covers the screen, open shows it. Kept across scenes.
public class GlobalSplash : Singleton<GlobalSplash> {
    Image curtain;

    public static GlobalSplash instance {
        get {
            return Instance;
        }
    }

    Image Curtain() {
        if (curtain == null) {
            GameObject go = new GameObject("SplashCurtain");
            go.transform.SetParent(transform, false);
            RectTransform rt = go.AddComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            curtain = go.AddComponent<Image>();
            curtain.color = Color.clear;
            curtain.raycastTarget = false;
        }
        return curtain;
    }

    public void JustClose() {
        // Curtain() sets the field, so the next line can use curtain directly.
        Curtain().DOKill();
        curtain.color = Color.black;
    }

    public void OpenSplash() {
        Curtain().DOKill();
        curtain.DOColor(Color.clear, 0.5f);
    }

    public void CloseSplash() {
        Curtain().DOKill();
        curtain.DOColor(Color.black, 0.5f);
    }
}
