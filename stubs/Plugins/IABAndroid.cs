// Stand-in for the Android in-app billing plugin (IABAndroid, IABAndroidManager). It answers unpaid:
// init reports billing supported, purchaseProduct is cancelled, restoreTransactions restores nothing.
// Like the store, it answers after the call returns, not inside it: answers are queued and raised on
// the next Update of a small "IABAndroidManager" object that the stand-in creates in the current scene
// when needed (answers still queued when that object is destroyed, e.g. by a scene load, are dropped).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
	/// <summary>Only test code may set this: while true, purchaseProduct succeeds. Nothing else sets it.</summary>
	public static bool paid = false;

	private static bool _started;

	public static void init(string publicKey)
	{
		_started = true;
		IABAndroidManager.AnswerBillingSupported(true);
	}

	public static void purchaseProduct(string productId)
	{
		if (!_started)
		{
			IABAndroidManager.AnswerPurchaseFailed("billing service is not started");
		}
		else if (paid)
		{
			IABAndroidManager.AnswerPurchaseSucceeded(productId);
		}
		else
		{
			IABAndroidManager.AnswerPurchaseCancelled(productId);
		}
	}

	public static void restoreTransactions()
	{
		if (!_started)
		{
			IABAndroidManager.AnswerTransactionRestoreFailed("billing service is not started");
		}
		else
		{
			IABAndroidManager.AnswerTransactionsRestored();
		}
	}

	/// <summary>Stops the service: answers not yet delivered are dropped.</summary>
	public static void stopBillingService()
	{
		_started = false;
		IABAndroidManager.Drop();
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	/// <summary>Raised with the product id.</summary>
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	/// <summary>Raised with the product id.</summary>
	public static event Action<string> purchaseCancelledEvent;
	/// <summary>The stand-in verifies no signatures, so this is never raised.</summary>
	public static event Action<string, string> purchaseSignatureVerifiedEvent;

	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	private static readonly List<Action> _pending = new List<Action>();
	private static IABAndroidAnswers _answers;

	internal static void AnswerBillingSupported(bool supported)
	{
		Post(() => billingSupportedEvent?.Invoke(supported));
	}

	internal static void AnswerPurchaseSucceeded(string productId)
	{
		Post(() => purchaseSucceededEvent?.Invoke(productId));
	}

	internal static void AnswerPurchaseFailed(string error)
	{
		Post(() => purchaseFailedEvent?.Invoke(error));
	}

	internal static void AnswerPurchaseCancelled(string productId)
	{
		Post(() => purchaseCancelledEvent?.Invoke(productId));
	}

	internal static void AnswerTransactionsRestored()
	{
		Post(() => transactionsRestoredEvent?.Invoke());
	}

	internal static void AnswerTransactionRestoreFailed(string error)
	{
		Post(() => transactionRestoreFailedEvent?.Invoke(error));
	}

	private static void Post(Action answer)
	{
		_pending.Add(answer);
		if (_answers == null)
		{
			_answers = new GameObject("IABAndroidManager").AddComponent<IABAndroidAnswers>();
		}
	}

	internal static void Deliver()
	{
		Action[] answers = _pending.ToArray();
		_pending.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}

	internal static void Drop()
	{
		_pending.Clear();
	}

	internal static void Destroyed(IABAndroidAnswers answers)
	{
		if (ReferenceEquals(answers, _answers))
		{
			_answers = null;
			_pending.Clear();
		}
	}
}

/// <summary>Raises the billing stand-in's queued answers on its Update.</summary>
internal sealed class IABAndroidAnswers : MonoBehaviour
{
	public void Update()
	{
		IABAndroidManager.Deliver();
	}

	public void OnDestroy()
	{
		IABAndroidManager.Destroyed(this);
	}
}
