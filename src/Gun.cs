/*
 * The player's gun body. It holds the tuning values and the Rigidbody, shows a short muzzle flash,
 * tints its material for an empty gun, and tells GameController about each collision unless it is
 * a copy.
 */
using UnityEngine;

public class Gun : MonoBehaviour {
    public Rigidbody rb;
    public Transform gunPoint_1;
    public Transform gunPoint_2;
    public int bulletsMax;
    public float shootForce;
    public Vector2 shotProps;
    public float shootSpeed;
    public TapticImpact taptic;
    public Vector3 centerOfMass;
    [SerializeField] MeshRenderer mr;
    [SerializeField] BoxCollider col;
    [SerializeField] GameObject flash;
    [SerializeField] Color emptyColor = new Color(1.0f, 0.3f, 0.3f);
    bool isCopy;

    public Material material {
        // This is the shared material, so a colour change reaches every renderer that uses it.
        get { return mr.sharedMaterial; }
        set { mr.sharedMaterial = value; }
    }

    void Awake() {
        // Set in Awake so physics uses the custom centre of mass from the first step.
        rb.centerOfMass = centerOfMass;
        ResetColors();
    }

    // The copies drawn beyond the shaft's sides: they follow the gun and touch nothing.
    public void MakeAsCopy() {
        isCopy = true;
        col.enabled = false;
        rb.isKinematic = true;
        // Being kinematic stops physics moving it, and zeroing the velocity clears any speed it
        // already had.
        rb.velocity = Vector3.zero;
    }

    public void MakeAsNormal() {
        isCopy = false;
        col.enabled = true;
        ResetColors();
    }

    public void FlyAway() {
        rb.isKinematic = false;
        rb.useGravity = false;
        rb.angularVelocity = Vector3.zero;
        // Without gravity and with spin cleared, it flies straight up at shootForce.
        rb.velocity = Vector3.up * shootForce;
    }

    public void Shoot() {
        flash.SetActive(true);
        // Restarting the timer keeps the flash on until 0.05 s after the last of several quick
        // shots.
        CancelInvoke("EndFlash");
        Invoke("EndFlash", 0.05f);
    }

    void EndFlash() {
        flash.SetActive(false);
    }

    public void ZeroShot() {
        mr.sharedMaterial.color = emptyColor;
    }

    public void ResetColors() {
        mr.sharedMaterial.color = Color.white;
    }

    void OnCollisionEnter(Collision collision) {
        if (!isCopy) {
            GameController.instance.MakeContact();
        }
    }
}
