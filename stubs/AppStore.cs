// Stand-in for the app store and billing (iTunes / Google Play): registers product ids and consumes
// purchases, in memory. Nothing is ever paid here: an item is owned only when a test says so.
using System;
using System.Collections.Generic;

public static class AppStore
{
	static readonly HashSet<string> s_owned = new HashSet<string>();

	public static void RegisterItems(string[] productIds)
	{
		Console.WriteLine("Store: registered " + string.Join(", ", productIds));
	}

	// Consumes the purchase of that item: false unless it is owned.
	public static bool Consume(string productId)
	{
		bool owned = s_owned.Remove(productId);
		Console.WriteLine("Billing: consume " + productId + (owned ? " done" : " refused, not owned"));
		return owned;
	}

	// Tests only: the store answers unpaid unless a test makes an item owned.
	public static void SetOwnedForTest(string productId)
	{
		s_owned.Add(productId);
	}
}
