/*
 * Listener contracts for nearby discovery (endpoints found, or lost by id) and messaging (payload
 * bytes flagged reliable or not, plus disconnects), and an initialization result enum where 0 is
 * Success.
 */
namespace GooglePlayGames.BasicApi.Nearby {
	public interface IDiscoveryListener {
		void OnEndpointFound(EndpointDetails discoveredEndpoint);
		void OnEndpointLost(string lostEndpointId);
	}

	public interface IMessageListener {
		void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);
		void OnRemoteEndpointDisconnected(string remoteEndpointId);
	}

	public enum InitializationStatus {
		Success = 0,
		VersionUpdateRequired = 1,
		InternalError = 2,
	}
}
