namespace UnityEngine.SocialPlatforms.Facebook
{
	/// Facebook 요청 실패 정보
	public class FBError
	{
		public class Data
		{
			public string message;
		}

		public Data error;
	}
}
