using UnityEngine;

namespace ELBELIA {
	public class HMSingleton<T> : MonoBehaviour where T : MonoBehaviour {
		private static T _instance;

		public static T Instance {
			get {
				if (_instance == null) {
					_instance = (T)FindObjectOfType(typeof(T));
					if (_instance == null) {
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}
	}
}
