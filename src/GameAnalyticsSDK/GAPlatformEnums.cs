/*
 * GAPlatform reserves None at 0, so its iOS and Android values sit one above those in
 * GAPlatformSignUp.
 */
namespace GameAnalyticsSDK {
	public enum GAPlatform {
		None = 0,
		iOS = 1,
		Android = 2,
	}

	public enum GAPlatformSignUp {
		iOS = 0,
		Android = 1,
	}
}
