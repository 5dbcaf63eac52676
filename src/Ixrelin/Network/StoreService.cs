/*
 * Wraps a single lazily created StoreServiceImpl behind static methods, so Start must run before
 * any call that forwards to it, and End disposes it and lets a later Start build a fresh one.
 * Product and Receipt parse JSON strings from that implementation into typed fields. Product data
 * flows from GetProductCount and GetProduct into a cached dictionary keyed by product id.
 * FindProduct builds the dictionary on first use, and UpdateProducts discards it so the next
 * lookup rebuilds it from the refreshed list.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Ixrelin.Network
{
	public class Product {
		public string ProductId;
		public string Price;
		public long PriceAmountMicros;
		public string PriceCurrencyCode;
		public string Title;
		public string Description;

		/// <summary>
		/// Missing JSON keys leave the string fields null and the micros amount 0.
		/// </summary>
		public Product(string raw) {
			JSONObject obj = new JSONObject(raw);
			ProductId = obj.optString("productId", null);
			Price = obj.optString("price", null);
			PriceAmountMicros = obj.optLong("price_amount_micros", 0);
			PriceCurrencyCode = obj.optString("price_currency_code", null);
			Title = obj.optString("title", null);
			Description = obj.optString("description", null);
		}

		/// <summary>
		/// Micros are millionths of the currency unit, so 1990000 gives 1.99; decimal division
		/// keeps the result exact.
		/// </summary>
		public decimal PriceAmount {
			get {
				return (decimal) PriceAmountMicros / 1000000;
			}
		}
	}

	public class Receipt {
		public string TransactionId;
		public string ProductId;
		public DateTime PurchaseTime;
		public PurchaseState State;
		public string PurchaseToken;

		/// <summary>
		/// purchaseTime is read as milliseconds after the Unix epoch in UTC and shown in local
		/// time, so a missing value gives the epoch's local time. The numeric purchaseState is cast
		/// directly to the enum.
		/// </summary>
		public Receipt(string raw) {
			JSONObject obj = new JSONObject(raw);
			TransactionId = obj.optString("orderId", null);
			ProductId = obj.optString("productId", null);
			PurchaseToken = obj.optString("purchaseToken", null);
			Int64 timestamp = obj.optLong("purchaseTime", 0);
			State = (PurchaseState) (Int32) obj.optLong("purchaseState", 0);
			DateTime refTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			PurchaseTime = refTime.AddMilliseconds(timestamp).ToLocalTime();
		}
	}

	public class StoreService {
		private static StoreServiceImpl m_Impl = null;

		/// <summary>
		/// The product ids travel to the implementation as one comma-joined string, for example
		/// "a,b". A second Start reuses the existing instance.
		/// </summary>
		public static void Start(string[] productIdList, bool useDummy) {
			string productIdListStr = string.Join(",", productIdList);
			if(m_Impl == null)
				m_Impl = new StoreServiceImpl();
			m_Impl.Start(productIdListStr, useDummy);
		}

		public static bool IsStarting() {
			return m_Impl.IsStarting();
		}

		/// <summary>
		/// Dropping the cache before forwarding makes the next FindProduct read the refreshed
		/// products.
		/// </summary>
		public static void UpdateProducts() {
			m_ProductTable = null;
			m_Impl.UpdateProducts();
		}

		public static bool IsUpdatingProducts() {
			return m_Impl.IsUpdatingProducts();
		}

		public static int GetProductCount() {
			return m_Impl.GetProductCount();
		}

		public static string GetProduct(int index) {
			return m_Impl.GetProduct(index);
		}

		public static bool CanMakePayments() {
			return m_Impl.isBillingSupported();
		}

		/// <summary>
		/// Writes the 16 bytes in array order as lowercase hex in 8-4-4-4-12 groups.
		/// Guid.ToByteArray stores the first three fields little-endian, so those groups come out
		/// byte-reversed compared with Guid.ToString.
		/// </summary>
		private static string ToUuidString(Guid guid) {
			byte[] bytes = guid.ToByteArray();
			StringBuilder ret = new StringBuilder();
			ret.AppendFormat("{0:x2}{1:x2}{2:x2}{3:x2}", bytes[0], bytes[1], bytes[2], bytes[3]);
			ret.Append('-');
			ret.AppendFormat("{0:x2}{1:x2}", bytes[4], bytes[5]);
			ret.Append('-');
			ret.AppendFormat("{0:x2}{1:x2}", bytes[6], bytes[7]);
			ret.Append('-');
			ret.AppendFormat("{0:x2}{1:x2}", bytes[8], bytes[9]);
			ret.Append('-');
			ret.AppendFormat("{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}", bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
			return ret.ToString();
		}

		public static void Purchase(string productId, Guid userId) {
			m_Impl.Purchase(productId, ToUuidString(userId));
		}

		public static bool IsPurchasing() {
			return m_Impl.IsPurchasing();
		}

		public static StoreResult GetPurchaseResult() {
			return m_Impl.GetPurchaseResult();
		}

		public static string GetPurchaseData() {
			return m_Impl.GetPurchaseData();
		}

		public static string GetPurchaseSignature() {
			return m_Impl.GetPurchaseSignature();
		}

		public static void GetPurchases() {
			m_Impl.GetPurchases();
		}

		public static bool IsGettingPurchases() {
			return m_Impl.IsGettingPurchases();
		}

		public static int GetPurchaseDataCount() {
			return m_Impl.GetPurchaseDataCount();
		}

		public static string GetPurchaseData(int index) {
			return m_Impl.GetPurchaseData(index);
		}

		public static string GetPurchaseSignature(int index) {
			return m_Impl.GetPurchaseSignature(index);
		}

		public static void Consume(string purchaseToken) {
			m_Impl.Consume(purchaseToken);
		}

		public static bool IsConsuming() {
			return m_Impl.IsConsuming();
		}

		public static int GetConsumeResult() {
			return m_Impl.GetConsumeResult();
		}

		public static byte[] GetReceiptData() {
			return null;
		}

		public static void End() {
			if(m_Impl != null) {
				m_Impl.Dispose();
				m_Impl = null;
			}
		}

		private static Dictionary<string, Product> m_ProductTable = null;
		/// <summary>
		/// Dictionary.Add throws when two products share an id or an id is null, so one bad entry
		/// stops the whole table from being built.
		/// </summary>
		private static void MakeProductTable() {
			Dictionary<string, Product> table = new Dictionary<string, Product>();
			int num = GetProductCount();
			for(int i = 0; i < num; ++i) {
				string productJson = GetProduct(i);
				Product product = new Product(productJson);
				table.Add(product.ProductId, product);
			}
			m_ProductTable = table;
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public static Product FindProduct(string productId) {
			if(m_ProductTable == null)
				MakeProductTable();
			Product product = null;
			if(m_ProductTable.TryGetValue(productId, out product))
				return product;
			return null;
		}

		/// <summary>
		/// Scales baseStones by the price ratio and truncates. For example, a price of 4.99 against
		/// a base price of 0.99 with 10 base stones gives 50.40, which becomes 50. A base price of
		/// zero throws DivideByZeroException.
		/// </summary>
		public static int GetPaidStones(Product product, Product baseProduct, int baseStones) {
			return (int)(product.PriceAmount * (decimal) baseStones / (decimal) baseProduct.PriceAmount);
		}
	}
}
