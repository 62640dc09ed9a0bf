/*
 * Shows its state by tinting its own material, onColor when active and offColor when not, and
 * passes the gun's entry to GameController.PickJump only while active.
 */
using UnityEngine;

// A spring pad: throws the gun along its up axis once, until placed again.
public class Jumper : ObjectController {
    [SerializeField] GameObject flash;
    [SerializeField] MeshRenderer mr;
    [SerializeField] Color onColor = Color.green;
    [SerializeField] Color offColor = Color.gray;
    bool active;

    public void Activate() {
        active = true;
        // renderer.material gives this renderer its own copy, so the tint does not spread to other
        // pads.
        mr.material.color = onColor;
    }

    public void Diactivate() {
        active = false;
        mr.material.color = offColor;
    }

    public void Flash() {
        flash.SetActive(true);
        Invoke("EndFlash", 0.1f);
    }

    void EndFlash() {
        flash.SetActive(false);
    }

    void OnTriggerEnter(Collider other) {
        if (active && IsGun(other)) {
            GameController.instance.PickJump(gameObject);
        }
    }
}
