/*
 * Keeps an angle about y that is added to the rotation read in Awake. When not dragging, Update
 * spins the angle with autoRotate or eases it back with autoRotateToDefault, and otherwise leaves
 * it alone. ClickedHero starts a drag, RotateHero turns by the finger's horizontal movement, and
 * StopDrugging, ResetDrugging or TurnOff ends it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// One gun of the shop's scroll: turns by itself while shown, by the finger while dragged,
// and back to its default angle once scrolled away.
public class GunScrollScript : MonoBehaviour
{
    public float scaleFrom = 60f;
    public float scaleTo = 100f;
    public Vector3 posOffset;
    public bool autoRotate;
    public bool autoRotateToDefault;

    [SerializeField] float rotateSpeed = 45f;
    [SerializeField] float backSpeed = 360f;
    [SerializeField] float dragSpeed = 0.5f;

    private Vector3 defaultRotation;
    private float angle;
    private bool dragging;
    private Vector2 lastPos;

    void Awake()
    {
        defaultRotation = transform.eulerAngles;
    }

    void Update()
    {
        if (dragging)
        {
            return;
        }

        if (autoRotate)
        {
            // The modulo keeps the angle in [0, 360).
            angle = (angle + rotateSpeed * Time.deltaTime) % 360f;
        }
        else if (autoRotateToDefault)
        {
            // Heads for the nearer whole turn: 200 rises to 360 and 100 falls to 0; both give the
            // default facing.
            angle = Mathf.MoveTowards(angle, angle > 180f ? 360f : 0f, backSpeed * Time.deltaTime);
            if (angle == 0f || angle == 360f)
            {
                // 360 is stored as 0, and the return stops once reached.
                angle = 0f;
                autoRotateToDefault = false;
            }
        }
        else
        {
            return;
        }

        ApplyAngle();
    }

    void ApplyAngle()
    {
        transform.eulerAngles = defaultRotation + new Vector3(0f, angle, 0f);
    }

    public void TurnOff()
    {
        autoRotate = false;
        dragging = false;
    }

    public void ResetDrugging()
    {
        dragging = false;
    }

    public void ClickedHero(PointerEventData data)
    {
        dragging = true;
        lastPos = data.position;
    }

    public void RotateHero(PointerEventData data)
    {
        if (!dragging)
        {
            return;
        }

        // C# % keeps the sign, so 360 is added before a second %. Example: angle 10 with the
        // finger moving 40 px right and dragSpeed 0.5 gives -10, which becomes 350.
        angle = ((angle - (data.position.x - lastPos.x) * dragSpeed) % 360f + 360f) % 360f;
        lastPos = data.position;
        ApplyAngle();
    }

    public void StopDrugging()
    {
        dragging = false;
    }
}
