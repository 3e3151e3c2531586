/*
 * DataSource picks cached-or-network versus network-only reads; InvitationReceivedDelegate passes
 * an invitation plus an auto-accept flag.
 */
namespace GooglePlayGames.BasicApi {
	public enum DataSource {
		ReadCacheOrNetwork = 0,
		ReadNetworkOnly = 1,
	}

	public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
