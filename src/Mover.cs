using UnityEngine;

// Slides back and forth along its own x axis, range either side of where it was placed, resting sleep seconds at each end.
public class Mover : ObjectController {
    float speed, range, sleep, offset, wait;
    int dir;
    Vector3 startPos, axis;

    public void Setup(float speed, float range, float sleep, int dir) {
        this.speed = Mathf.Abs(speed);
        this.range = range;
        this.sleep = sleep;
        this.dir = dir;
        offset = 0;
        wait = 0;
        startPos = objTR.position;
        axis = objTR.right;
    }

    void Update() {
        if (wait > 0) {
            wait -= Time.deltaTime;
            return;
        }
        offset += dir * speed * Time.deltaTime;
        if (Mathf.Abs(offset) >= range) {
            offset = Mathf.Clamp(offset, -range, range);
            dir = -dir;
            wait = sleep;
        }
        objTR.position = startPos + axis * offset;
    }
}
