// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security); the tangle classes hold no key.
using System;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message, Exception inner) : base(message, inner) { }
	}

	public interface IPurchaseReceipt
	{
		string transactionID { get; }
		string productID { get; }
		DateTime purchaseDate { get; }
	}

	class GooglePlayReceipt : IPurchaseReceipt
	{
		public string transactionID { get; set; }
		public string productID { get; set; }
		public DateTime purchaseDate { get; set; }
	}

	/// Reads a Google Play shaped receipt (Store, TransactionID, Payload → json); no signature check (no key).
	public class CrossPlatformValidator
	{
		/// <summary>
		/// All three arguments are ignored here; Unity IAP's validator uses them, throwing when a
		/// receipt's package name does not match the bundle id.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			try
			{
				var receipt = JsonDocument.Parse(unityIAPReceipt).RootElement;
				var payload = JsonDocument.Parse(receipt.GetProperty("Payload").GetString()).RootElement;
				var data = JsonDocument.Parse(payload.GetProperty("json").GetString()).RootElement;
				return new IPurchaseReceipt[] { new GooglePlayReceipt {
					transactionID = receipt.GetProperty("TransactionID").GetString(),
					productID = data.GetProperty("productId").GetString(),
					purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(data.GetProperty("purchaseTime").GetInt64()).UtcDateTime } };
			}
			catch (Exception e)
			{
				throw new IAPSecurityException("Cannot read the receipt", e);
			}
		}
	}
}
