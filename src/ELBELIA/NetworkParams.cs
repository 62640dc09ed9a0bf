namespace ELBELIA {
	// One ad type of a network ("tracking", "image", "video" or "banner") and its parameters.
	public class NetworkParams {
		public string adType;
		public string[] parameters;

		public NetworkParams(string adType, string[] parameters) {
			this.adType = adType;
			this.parameters = parameters;
		}
	}
}
