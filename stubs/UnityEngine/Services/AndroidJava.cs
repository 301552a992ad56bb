// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: there is no Java VM here, so every class is missing.
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		// as Unity does for a class the VM cannot find
		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		Exception Missing(string member) => new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + member);
		public void Call(string methodName, params object[] args) => throw Missing(methodName);
		public T Call<T>(string methodName, params object[] args) => throw Missing(methodName);
		public void CallStatic(string methodName, params object[] args) => throw Missing(methodName);
		public T CallStatic<T>(string methodName, params object[] args) => throw Missing(methodName);
		public T GetStatic<T>(string fieldName) => throw Missing(fieldName);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
