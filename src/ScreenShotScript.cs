using UnityEngine;

// The game scene's screenshot camera holder (GameController only keeps the reference).
public class ScreenShotScript : MonoBehaviour {
}
