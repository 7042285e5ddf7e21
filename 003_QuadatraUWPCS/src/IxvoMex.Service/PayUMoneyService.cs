/*
 * Builds the URL-encoded form body for a PayU payment request for one order. A product-info JSON
 * with one payment part and one identifier is built first. The key, txnid, amount, product JSON,
 * first name and email go to UserServices.GetPayUMoneyHash, which returns the hash from the API.
 * The same values, plus the order id, phone, return URLs, hash and service provider, are then
 * escaped and joined into a query string. The product JSON and amount text must be identical in
 * the hash request and the body, so both are computed once and reused.
 */
using Newtonsoft.Json;

using IxvoMex.Model;
using IxvoMex.Model.Interfaces;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

namespace IxvoMex.Service
{
    public class PayUMoneyService
    {
        #region CTOR
        private readonly IHttpClient _httpClient;
        private readonly IAppAnalytics _appAnalytics;
        private readonly int _userId;
        /// <summary>
        /// Joined directly with paths that begin with "/", so a host ending in "/" would produce
        /// "//Payment/...".
        /// </summary>
        private readonly string _apiHostAddress;
        public PayUMoneyService(IHttpClient httpClient, string apiHostAddress, int userId, IAppAnalytics appAnalytics)
        {
            _httpClient = httpClient;
            _userId = userId;
            _appAnalytics = appAnalytics;
            _apiHostAddress = apiHostAddress;
        }
        #endregion

        /// <summary>
        /// Awaits the server-side hash before assembling the body, so any exception from the hash
        /// call reaches the caller uncaught. Amounts use the invariant culture, so 12.5 is written
        /// "12.5" even where the device culture writes "12,5".
        /// </summary>
        public async Task<string> GetPostData(int orderId, double amount, string txnid, string firstname, string email, string mobileNumber, string restaurantName, int restaurantId)
        {
            string key = "YOUR_PAYU_MERCHANT_KEY";
            // The order id travels in udf1 in the body but is not part of the dictionary sent for
            // hashing.
            string udf1 = orderId.ToString();
            string surl = _apiHostAddress + "/Payment/Success";
            string furl = _apiHostAddress + "/Payment/Error";
            string serviceProvider = string.Empty;
            string productDetail = "";
            ProductInfo productInfo = new ProductInfo();
            // With orderId 42, restaurantId 7 and restaurantName "Cafe", the description reads
            // "For Order Id : 42  and Restaurant Id 7 (Cafe)", with two spaces before "and".
            Dictionary<string, string> firstProduct = new Dictionary<string, string>()
            {
                {"name","quadatra" },
                {"description", string.Format("For Order Id : {0}  and Restaurant Id {1} ({2})",orderId,restaurantId,restaurantName)},
                {"value", amount.ToString(CultureInfo.InvariantCulture) },
                {"isRequired", "true" },
                {"settlementEvent", "EmailConfirmation" },
            };
            productInfo.PaymentParts.Add(firstProduct);
            // The completion date is today's local date in the current culture's short format, so
            // its text depends on the device's culture.
            Dictionary<string, string> firstProductIndetifier = new Dictionary<string, string>()
            {
                {"field", "CompletionDate" },
                {"value", DateTime.Now.ToShortDateString()},
            };
            productInfo.PaymentIdentifiers.Add(firstProductIndetifier);

            // Serialises to an object with PaymentParts and PaymentIdentifiers arrays, each
            // holding one dictionary. The same string is hashed and sent as productinfo.
            productDetail = JsonConvert.SerializeObject(productInfo);
            serviceProvider = "payu_paisa";

            // The hash dictionary names the product JSON "productDetail", while the body names it
            // "productinfo".
            var requestBody = new Dictionary<string, string>();
            requestBody.Add("key", key);
            requestBody.Add("txnid", txnid);
            requestBody.Add("amount", amount.ToString(CultureInfo.InvariantCulture));
            requestBody.Add("productDetail", productDetail);
            requestBody.Add("firstname", firstname);
            requestBody.Add("email", email);
            UserServices userService = new UserServices(_httpClient, _appAnalytics);
            var hash = await userService.GetPayUMoneyHash(orderId, _userId, requestBody);
            StringBuilder stringBuilder = new StringBuilder();
            // Uri.EscapeDataString keeps JSON braces, quotes, spaces, '&' and '=' in the values
            // from breaking the form. It throws on a null argument, so txnid, firstname, email and
            // mobileNumber must not be null.
            stringBuilder.AppendFormat("key={0}", Uri.EscapeDataString(key));
            stringBuilder.AppendFormat("&txnid={0}", Uri.EscapeDataString(txnid));
            stringBuilder.AppendFormat("&amount={0}", Uri.EscapeDataString(amount.ToString(CultureInfo.InvariantCulture)));
            stringBuilder.AppendFormat("&productinfo={0}", Uri.EscapeDataString(productDetail));
            stringBuilder.AppendFormat("&firstname={0}", Uri.EscapeDataString(firstname));
            stringBuilder.AppendFormat("&email={0}", Uri.EscapeDataString(email));
            stringBuilder.AppendFormat("&udf1={0}", Uri.EscapeDataString(udf1));
            stringBuilder.AppendFormat("&phone={0}", Uri.EscapeDataString(mobileNumber));
            stringBuilder.AppendFormat("&surl={0}", Uri.EscapeDataString(surl));
            stringBuilder.AppendFormat("&furl={0}", Uri.EscapeDataString(furl));
            stringBuilder.AppendFormat("&hash={0}", Uri.EscapeDataString(hash));
            stringBuilder.AppendFormat("&service_provider={0}", Uri.EscapeDataString(serviceProvider));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The constructor creates both lists, so the Add calls in GetPostData never meet null.
        /// Json.NET writes the property names as declared.
        /// </summary>
        public class ProductInfo
        {
            public List<Dictionary<string, string>> PaymentParts { get; set; }
            public List<Dictionary<string, string>> PaymentIdentifiers { get; set; }
            public ProductInfo()
            {
                PaymentParts = new List<Dictionary<string, string>>();
                PaymentIdentifiers = new List<Dictionary<string, string>>();
            }
        }
    }
}
