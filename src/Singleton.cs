/*
 * Generic singleton base that adds nothing to ELBELIA.HMSingleton<T>.
 */
using UnityEngine;

public class Singleton<T> : ELBELIA.HMSingleton<T> where T : MonoBehaviour {
}
