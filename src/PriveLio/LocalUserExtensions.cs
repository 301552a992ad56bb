/*
 * Keeps one shared key-value table of user data. It is filled from the Scoreoid player field,
 * edited with SetUserData and written back whole as JSON by UpdateUserData.
 */
using System;
using System.Collections;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Scoreoid;

namespace PriveLio
{
	/// 원격 지갑용 사용자 데이터. 서버(Scoreoid)의 플레이어 필드 "user_data" 에 JSON 으로 둡니다.
	public static class LocalUserExtensions
	{
		static Hashtable _pending = new Hashtable();

		/// 실패하면 null
		public static void LoadUserData(this ILocalUser user, Action<Hashtable> callback)
		{
			API.getPlayer(user.id, (Hashtable player) =>
			{
				if (player == null)
				{
					Platform.SafeCallback(callback, null);
					return;
				}
				// When decoding gives no table, an empty one is used; earlier SetUserData values
				// are replaced either way.
				_pending = MiniJSON.jsonDecode(player["user_data"] as string) as Hashtable ?? new Hashtable();
				Platform.SafeCallback(callback, _pending);
			});
		}

		public static void SetUserData(this ILocalUser user, string key, object value)
		{
			_pending[key] = value;
		}

		public static void UpdateUserData(this ILocalUser user, Action<bool> callback)
		{
			API.updatePlayerField(user.id, "user_data", MiniJSON.jsonEncode(_pending), callback);
		}
	}
}
