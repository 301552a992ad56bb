using System;

public static class StringEnumConversion {
	/// Enum 이름(대소문자 무시)을 값으로 바꿉니다.
	public static T Convert<T>(string value) {
		return (T)Enum.Parse(typeof(T), value, true);
	}
}
