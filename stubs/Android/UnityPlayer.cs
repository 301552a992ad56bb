// Stand-in for Unity's Android player class com.unity3d.player.UnityPlayer: the current activity, and the way a Java plugin answers the game (a message to an object by name, delivered on the next frame).
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static readonly object currentActivity = new object();

		public static void UnitySendMessage(string gameObject, string methodName, string message) {
			Engine.posted.Add(() => {
				var go = GameObject.Find(gameObject);
				if (go == null) Debug.LogError("UnitySendMessage: object " + gameObject + " not found");
				else go.SendMessage(methodName, message);
			});
		}
	}
}
