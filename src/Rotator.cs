/*
 * Turns objTR about its local z axis by speed degrees per second.
 */
using UnityEngine;

public class Rotator : ObjectController {
    public float speed;

    void Update() {
        objTR.Rotate(0, 0, speed * Time.deltaTime);
    }
}
