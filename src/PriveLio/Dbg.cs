using UnityEngine;

namespace PriveLio
{
	public static class Dbg
	{

#if UNITY_WEBPLAYER
		public static bool enable = true;
#else
        
        public static bool enable;
#endif

        static Dbg()
        {
            enable = Debug.isDebugBuild;
        }

		public static void Log(object message)
		{
			if( enable )
				Debug.Log(message);		
		}

		public static void Log(object message, Object context)
		{
			if( enable )
				Debug.Log(message, context);		
		}

		public static void LogError(object message)
		{
				Debug.LogError(message);
		}

		public static void LogError(object message, Object context)
		{
				 Debug.LogError(message, context);
		}

		public static void LogWarning(object message)
		{
			if( enable )
				Debug.LogWarning(message.ToString());
		}

		public static void LogWarning(object message,Object context)
		{
			if( enable )
				Debug.LogWarning(message.ToString(),context);
		}


		public static void Assert( bool cond, string message )
		{
			if (!cond)
			{
				Debug.LogError("Assert Fail : " + message);
				throw new System.Exception("Assert Fail : " + message);
			}
		}

		public static void Assert( bool cond )
		{
			if (!cond)
			{
				Debug.LogError("Assert Fail : \n" + System.Environment.StackTrace);
				throw new System.Exception("Assert Fail");
			}
		}
	}
}
