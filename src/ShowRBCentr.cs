/*
 * Edit-mode helper, driven by inspector buttons, for reading and placing the gun rigidbody's
 * center of mass, which is drawn as a yellow sphere of radius 0.1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShowRBCentr : MonoBehaviour
{
    [SerializeField]
    Gun gun;
    [SerializeField]
    Vector3 cm = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    public void ShowCenterMass()
    {
        cm = gun.rb.centerOfMass;
    }

    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    public void SetCenterMass()
    {
        // The offset from the gun to this object, rotated into the gun's local axes but not
        // scaled, is stored on both the gun and its rigidbody.
        cm = Quaternion.Inverse(gun.transform.rotation) * (transform.position - gun.transform.position);
        gun.centerOfMass = cm;
        gun.rb.centerOfMass = cm;
    }

    private void OnDrawGizmos()
    {
        if(gun != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(gun.rb.worldCenterOfMass, 0.1f);

        }
    }

}
