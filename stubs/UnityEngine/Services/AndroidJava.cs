// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: there is no Java VM here; the Java classes that stand-ins in stubs/ provide are found by their Java names, any other is missing.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
		readonly Type type;
		readonly object instance;

		internal AndroidJavaObject(Type type, object instance) {
			this.type = type;
			this.instance = instance;
		}

		// a method of that name taking as many arguments; a wrapped Java object goes in as itself
		object Invoke(string methodName, object[] args, bool isStatic) {
			var m = type.GetMethods(Members).FirstOrDefault(x => x.Name == methodName && x.IsStatic == isStatic && x.GetParameters().Length == args.Length);
			if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
			try { return m.Invoke(isStatic ? null : instance, args.Select(a => a is AndroidJavaObject j ? j.instance : a).ToArray()); }
			catch (TargetInvocationException e) { throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
		}

		static T Result<T>(object value) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value.GetType(), value) : (T)value;

		public void Call(string methodName, params object[] args) => Invoke(methodName, args, false);
		public T Call<T>(string methodName, params object[] args) => Result<T>(Invoke(methodName, args, false));
		public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args, true);
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(Invoke(methodName, args, true));
		public T GetStatic<T>(string fieldName) {
			var f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (f == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + type.FullName + "." + fieldName);
			return Result<T>(f.GetValue(null));
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		// the Java classes that stand-ins provide, under their Java names
		static readonly Type[] provided = { typeof(com.unity3d.player.UnityPlayer), typeof(com.privelio.AdlibBind), typeof(com.crittercism.unity.CrittercismAndroid) };

		// as Unity does for a class the VM cannot find
		public AndroidJavaClass(string className) : base(provided.FirstOrDefault(t => t.FullName == className)
			?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className), null) { }
	}
}
