/*
 * Declares an AdNetwork type with only an empty constructor and no behavior.
 */
using UnityEngine;

namespace ELBELIA {
	public class NetworkFlurry : AdNetwork {
		public NetworkFlurry() {
		}
	}
}
