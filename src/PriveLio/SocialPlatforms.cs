namespace PriveLio
{
	/// 지금 쓰는 소셜 플랫폼. Platform.InitSocialPlatform 이 정합니다.
	public static class SocialPlatforms
	{
		public enum PlatformID { Facebook, Scoreoid, PlayerPrefs, AppleGameCenter, AmazonGameCircle }

		public static PlatformID platformID = PlatformID.PlayerPrefs;
	}
}
