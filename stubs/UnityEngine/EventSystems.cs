// Stand-in for Unity's event system (UnityEngine.EventSystems): the current EventSystem and pointer event data.
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
    public abstract class UIBehaviour : MonoBehaviour {
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public class EventSystem : UIBehaviour {
        // The first active and enabled EventSystem, or null.
        public static EventSystem current {
            get {
                foreach (EventSystem es in FindObjectsOfType<EventSystem>()) {
                    if (es.IsActive()) return es;
                }
                return null;
            }
        }

        Button pressed;

        // The input module: a finger lifted over the button it went down on clicks it.
        void Update() {
            if (Input.touchCount == 0) return;
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began) {
                pressed = ButtonAt(t.position);
            } else if (t.phase == TouchPhase.Ended) {
                Button down = pressed;
                pressed = null;
                if (down != null && ButtonAt(t.position) == down) down.onClick.Invoke();
            }
        }

        // The topmost (last made) active, interactable button whose rect holds the point.
        static Button ButtonAt(Vector2 p) {
            Button hit = null;
            foreach (Button b in FindObjectsOfType<Button>()) {
                RectTransform r = b.transform as RectTransform;
                if (r == null || !b.IsActive() || !b.interactable) continue;
                Vector3 c = r.position, s = r.lossyScale;
                if (Mathf.Abs(p.x - c.x) <= r.sizeDelta.x * s.x / 2f && Mathf.Abs(p.y - c.y) <= r.sizeDelta.y * s.y / 2f) hit = b;
            }
            return hit;
        }
    }

    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData {
        public Vector2 position, delta, pressPosition;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
