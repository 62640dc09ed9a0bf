using UnityEngine;

// The level's exit: the gun entering it finishes the level.
public class LevelExit : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        if (other.GetComponent<Gun>() != null) {
            GameController.instance.NextLvl();
        }
    }
}
