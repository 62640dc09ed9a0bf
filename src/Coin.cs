/*
 * A coin pickup that spins spinSpeed degrees a second about y; SetRot sets the starting angle, and
 * the gun's touch calls GameController.PickCoin.
 */
using UnityEngine;

public class Coin : ObjectController {
    [SerializeField] float spinSpeed = 180.0f;
    float rotY;

    public void SetRot(float y) {
        rotY = y;
        objTR.eulerAngles = new Vector3(0, rotY, 0);
    }

    void Update() {
        rotY += spinSpeed * Time.deltaTime;
        objTR.eulerAngles = new Vector3(0, rotY, 0);
    }

    void OnTriggerEnter(Collider other) {
        if (IsGun(other)) {
            GameController.instance.PickCoin(gameObject);
        }
    }
}
