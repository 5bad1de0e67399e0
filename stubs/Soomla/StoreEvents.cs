// Stand-in for the Soomla billing SDK (Soomla.Store): answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	// The store's answers arrive on the next frame, as the platform's would.
	public class StoreEvents : MonoBehaviour
	{
		/// <summary>
		/// Nothing in this stub raises OnMarketPurchaseCancelled, OnBillingSupported or
		/// OnIabServiceStarted, whereas Soomla raises them for a cancelled purchase, for working
		/// billing and for a started service.
		/// </summary>
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate {};
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate {};
		public static Action OnBillingSupported = delegate {};
		public static Action OnBillingNotSupported = delegate {};
		public static Action<bool> OnRestoreTransactionsFinished = delegate {};
		public static Action<string> OnUnexpectedErrorInStore = delegate {};
		public static Action OnIabServiceStarted = delegate {};

		private enum AnswerKind
		{
			MarketPurchase,
			BillingNotSupported,
			RestoreTransactionsFinished,
			UnexpectedError,
		}

		private class Answer
		{
			public AnswerKind kind;
			public PurchasableVirtualItem item;
			public string text;
			public bool success;
		}

		private static StoreEvents s_instance;
		private List<Answer> m_answers = new List<Answer>();

		internal static void initialise()
		{
			if (s_instance == null)
			{
				s_instance = new GameObject("StoreEvents").AddComponent<StoreEvents>();
				DontDestroyOnLoad(s_instance.gameObject);
			}
		}

		private static void answer(AnswerKind kind, PurchasableVirtualItem item, string text, bool success)
		{
			Answer a = new Answer();
			a.kind = kind;
			a.item = item;
			a.text = text;
			a.success = success;
			s_instance.m_answers.Add(a);
		}

		internal static void answerMarketPurchase(PurchasableVirtualItem item, string payload)
		{
			answer(AnswerKind.MarketPurchase, item, payload, true);
		}

		internal static void answerBillingNotSupported()
		{
			answer(AnswerKind.BillingNotSupported, null, null, false);
		}

		internal static void answerRestoreTransactionsFinished(bool success)
		{
			answer(AnswerKind.RestoreTransactionsFinished, null, null, success);
		}

		internal static void answerUnexpectedError(string message)
		{
			answer(AnswerKind.UnexpectedError, null, message, false);
		}

		void Update()
		{
			if (m_answers.Count == 0)
			{
				return;
			}
			List<Answer> answers = m_answers;
			m_answers = new List<Answer>();
			foreach (Answer a in answers)
			{
				switch (a.kind)
				{
					case AnswerKind.MarketPurchase:
						VirtualGoodsStorage.give(a.item);
						OnMarketPurchase(a.item, a.text, new Dictionary<string, string>());
						break;
					case AnswerKind.BillingNotSupported:
						OnBillingNotSupported();
						break;
					case AnswerKind.RestoreTransactionsFinished:
						OnRestoreTransactionsFinished(a.success);
						break;
					case AnswerKind.UnexpectedError:
						OnUnexpectedErrorInStore(a.text);
						break;
				}
			}
		}
	}
}
