namespace PriveLio {
	/// <summary>
	/// Plain (not MonoBehaviour) singleton, made on first use.
	/// </summary>
	public class Singleton<T> where T : class, new() {
		static T _instance;

		public static T Instance {
			get {
				if (null == _instance)
					_instance = new T();
				return _instance;
			}
		}
	}
}
