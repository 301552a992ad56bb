namespace PriveLio {
	/// <summary>
	/// Languages of the texts and store prices.
	/// </summary>
	public enum LocaleType {
		EN,
		KR,
	}
}
