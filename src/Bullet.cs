/*
 * An ammo pickup: the gun entering its trigger calls GameController.AddBullets.
 */
using UnityEngine;

public class Bullet : ObjectController {
    void OnTriggerEnter(Collider other) {
        if (IsGun(other)) {
            GameController.instance.AddBullets(gameObject);
        }
    }
}
