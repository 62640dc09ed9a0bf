/*
 * Spins about its local y axis and passes itself to GameController.PickStar when IsGun accepts a
 * collider entering its trigger.
 */
using UnityEngine;

public class Star : ObjectController {
    [SerializeField] float spinSpeed = 90.0f;

    void Update() {
        objTR.Rotate(0, spinSpeed * Time.deltaTime, 0);
    }

    void OnTriggerEnter(Collider other) {
        if (IsGun(other)) {
            GameController.instance.PickStar(gameObject);
        }
    }
}
