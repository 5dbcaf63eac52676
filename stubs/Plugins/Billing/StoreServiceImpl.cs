// Stand-in for the platform billing service: every answer is the unpaid one (see README).
using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// Stand-in for the platform billing service that StoreService forwards to. This machine has
	/// no store: billing is unavailable, nothing is for sale, nothing is bought and there is
	/// nothing to consume, so every answer is the unpaid one.
	/// </summary>
	public class StoreServiceImpl : IDisposable
	{
		private StoreResult m_PurchaseResult = StoreResult.OK;
		private int m_ConsumeResult = 0;

		public void Start(string productIdList, bool useDummy)
		{
		}

		public bool IsStarting()
		{
			return false;
		}

		public void UpdateProducts()
		{
		}

		public bool IsUpdatingProducts()
		{
			return false;
		}

		public int GetProductCount()
		{
			return 0;
		}

		public string GetProduct(int index)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		public bool isBillingSupported()
		{
			return false;
		}

		public void Purchase(string productId, string developerPayload)
		{
			m_PurchaseResult = StoreResult.BillingUnavailable;
		}

		public bool IsPurchasing()
		{
			return false;
		}

		public StoreResult GetPurchaseResult()
		{
			return m_PurchaseResult;
		}

		public string GetPurchaseData()
		{
			return null;
		}

		public string GetPurchaseSignature()
		{
			return null;
		}

		public void GetPurchases()
		{
		}

		public bool IsGettingPurchases()
		{
			return false;
		}

		public int GetPurchaseDataCount()
		{
			return 0;
		}

		public string GetPurchaseData(int index)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		public string GetPurchaseSignature(int index)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		public void Consume(string purchaseToken)
		{
			m_ConsumeResult = (int)StoreResult.ItemNotOwned;
		}

		public bool IsConsuming()
		{
			return false;
		}

		public int GetConsumeResult()
		{
			return m_ConsumeResult;
		}

		public void Dispose()
		{
		}
	}
}
