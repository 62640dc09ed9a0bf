using UnityEngine;

// A pooled level object: busy while a section uses it.
public class ObjectController : MonoBehaviour {
    public bool busy;
    public Transform objTR;

    protected virtual void Awake() {
        objTR = transform;
    }

    protected static bool IsGun(Component other) {
        return other.GetComponent<Gun>() != null;
    }
}
