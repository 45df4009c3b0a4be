// Stand-in for the app store (a billing service, not rebuilt): it answers unpaid, so a purchase
// fails and a restore finds nothing. Only a test's own call to AnswerPaid may change that.
using System;
using UnityEngine;

public static class NativeStore
{
	static bool paid;
	static string[] owned = new string[0];

	/// <summary>Test hook: the store answers paid and the account owns these products.</summary>
	public static void AnswerPaid(bool answerPaid, params string[] ownedProducts)
	{
		paid = answerPaid;
		owned = ownedProducts;
	}

	/// <summary>Answers with success and a transaction id, or failure and the reason.</summary>
	public static void Purchase(string productId, Action<bool, string> done)
	{
		Debug.Log("Store: purchase of " + productId + (paid ? " paid" : " not paid"));
		if (paid) done(true, "transaction-" + productId);
		else done(false, "payment declined");
	}

	/// <summary>Answers with the products the account owns.</summary>
	public static void Restore(Action<string[]> done)
	{
		Debug.Log("Store: restore found " + (paid ? owned.Length : 0) + " products");
		done(paid ? owned : new string[0]);
	}
}
