// Stand-in for the in-app purchasing SDK's receipt validation: reads the plain JSON receipts the
// local store writes. The tangle classes a real build generates to hide the store keys hold no key.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string transactionID { get; private set; }
        public string productID { get; private set; }
        public string purchaseToken { get; private set; }

        public GooglePlayReceipt(string productID, string transactionID, string purchaseToken)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseToken = purchaseToken;
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        private readonly string bundleId;

        /// <summary>
        /// Both key arguments are ignored, so no signature is checked, unlike the real validator.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            bundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string receipt)
        {
            Dictionary<string, string> fields;
            try
            {
                fields = JsonConvert.DeserializeObject<Dictionary<string, string>>(receipt ?? string.Empty);
            }
            catch (JsonException e)
            {
                throw new IAPSecurityException("Malformed receipt: " + e.Message);
            }
            string value;
            // Only Google Play receipts are read; the real validator also parses Apple receipts.
            if (fields == null || !fields.TryGetValue("Store", out value) || value != "GooglePlay")
            {
                throw new IAPSecurityException("Unknown store in receipt");
            }
            foreach (string key in new[] { "TransactionID", "productId", "packageName", "purchaseToken" })
            {
                if (!fields.ContainsKey(key))
                {
                    throw new IAPSecurityException("Receipt has no " + key);
                }
            }
            if (fields["packageName"] != bundleId)
            {
                throw new IAPSecurityException("Receipt is for another application");
            }
            return new IPurchaseReceipt[] { new GooglePlayReceipt(fields["productId"], fields["TransactionID"], fields["purchaseToken"]) };
        }
    }
}
