// Stand-in for the Android in-app billing service: it answers unpaid unless a test marked an item bought.
using System;
using System.Collections.Generic;
using System.Linq;

public static class BillingStore {
	static readonly Dictionary<string, int> marks = new Dictionary<string, int>();

	public static void TestMarkPurchased(string priceId){
		int n; marks.TryGetValue(priceId, out n); marks[priceId] = n + 1;
	}

	public static void Purchase(string priceId, bool consumable, Action<bool> onDone){
		int n; bool ok = marks.TryGetValue(priceId, out n) && n > 0;
		if (ok && consumable) { if (n == 1) marks.Remove(priceId); else marks[priceId] = n - 1; }
		if (onDone != null) onDone(ok);
	}

	public static void Restore(Action<string[]> onDone){
		if (onDone != null) onDone(marks.Keys.ToArray());
	}
}
