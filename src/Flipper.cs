using DG.Tweening;
using UnityEngine;

// A flap that swings up out of the way when the gun hits it.
public class Flipper : ObjectController {
    bool flipped;

    public void ResetObj() {
        objTR.DOKill();
        flipped = false;
        objTR.eulerAngles = new Vector3(0, 180.0f, 0);
    }

    void OnCollisionEnter(Collision collision) {
        if (!flipped && IsGun(collision.collider)) {
            flipped = true;
            objTR.DORotate(new Vector3(0, 0, 90.0f), 0.3f, RotateMode.LocalAxisAdd);
        }
    }
}
