using System.Collections;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms.Scoreoid
{
	/// Scoreoid 플레이어. setData 로 서버의 플레이어 정보를 받으면 로그인된 것으로 봅니다.
	public class ScoreoidLocalUser : LocalUser
	{
		Hashtable _data;

		/// 이름은 first_name(UTF-16 Base64), 비어 있으면 username.
		public void setData(Hashtable data)
		{
			_data = data;
			SetUserID((string)data["username"]);
			string name = data["first_name"] as string;
			SetUserName(string.IsNullOrEmpty(name) ? id : name.Base64Decode(System.Text.Encoding.Unicode));
			SetAuthenticated(true);
		}

		public object this[string key]
		{
			get { return HasData(key) ? _data[key] : null; }
		}

		public bool HasData(string key)
		{
			return _data != null && _data.ContainsKey(key);
		}
	}
}
