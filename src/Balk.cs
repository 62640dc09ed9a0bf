using UnityEngine;

// A block that breaks when the gun hits it.
public class Balk : ObjectController {
    void OnCollisionEnter(Collision collision) {
        if (IsGun(collision.collider)) {
            GameController.instance.PickBlock(gameObject);
        }
    }
}
