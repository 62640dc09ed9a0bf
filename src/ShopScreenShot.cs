using UnityEngine;

// The shop's screenshot node: GunUIController only holds it.
public class ShopScreenShot : MonoBehaviour
{
}
