// Stand-in for the QuadaTra REST backend: bills computed from orders, bill requests, payments (PayU hash and return pages) and the wallet.
using System.Globalization;
using IxvoMex.Model;
using IxvoMex.Utility;

namespace QuadaTra.Server
{
    public partial class Store
    {
        static void MapBills(WebApplication app)
        {
            app.MapGet("/api/User/{userId:int}/Orders/GetFinalBill/{orderId:int}", (int userId, int orderId, Store s) =>
                s.UserOrder(userId, orderId) is StoredOrder o ? Ok(s.Bill(o)) : Fail<FinalBill>(NoOrder));
            foreach (var mode in new[] { "card", "cash" })
            {
                app.MapPost("/api/User/{userId:int}/Order/payby" + mode + "/{orderId:int}", (int userId, int orderId, Store s) => Done(s.BillRequest(userId, orderId, mode)));
            }
            foreach (var page in new[] { "/Payment/Success", "/Payment/Error" })
            {
                app.MapPost(page, async (HttpRequest r, Store s) => Results.Redirect(s.PaymentReturn(await r.ReadFormAsync())));
            }
            app.MapPost("/api/Orders/UpdatePaymentStatus/{orderId:int}", async (int orderId, HttpRequest r, Store s) => Done(s.StartPayment(orderId, (await Body<PaymentStart>(r)).PayloadExtra?.GetValueOrDefault("TID"))));
            app.MapPost("/api/Orders/UpdatePaymentStatusV2/{orderId:int}", async (int orderId, HttpRequest r, Store s) =>
            {
                var error = s.StartPayment(orderId, (await Body<PaymentStart>(r)).PayloadExtra?.GetValueOrDefault("TID"));
                return error == null ? Ok(s.Bill(s.Orders.Find(o => o.Id == orderId)).Amount) : Fail<double>(error);
            });
            app.MapPost("/api/Orders/paid/{orderId:int}", (int orderId, Store s) =>
            {
                var o = s.Orders.Find(x => x.Id == orderId);
                return Done(o?.TxnId == null ? $"No online payment was started for order #{orderId}." : s.Settle(o, Constants.OrderPaymentDoneStatus));
            });
            app.MapPost("/api/User/{userId:int}/Orders/payumoneyhash/{orderId:int}", async (int userId, int orderId, HttpRequest r, Store s) =>
                s.PayUHash(s.UserOrder(userId, orderId), await Body<Dictionary<string, string>>(r)));
            app.MapGet("/api/User/{userId:int}/Orders/paytmpayload/{reference}", (int userId, string reference, Store s) => s.PaytmPayload(userId, reference));
            app.MapGet("/api/User/{userId:int}/WalletV2", (int userId, Store s) => s.UserById(userId) == null ? Fail<UserWalletAppViewV2>("Sign in to see your wallet.") : Ok(s.WalletView(userId)));
        }

        // Total (after item offers), promo discount, taxes as the restaurant's settings say, then what the wallet pays; the wallet row is last.
        public FinalBill Bill(StoredOrder o)
        {
            var p = Find(o.RestaurantId);
            var bill = new FinalBill();
            void Add(string name, double value)
            {
                bill.ComponentDisplayName[bill.Component.Count] = name;
                bill.Component.Add(new(bill.Component.Count, Math.Round(value, 2) + 0.0));
            }
            Add("Total", o.TotalAmount);
            var promo = p.PromoCodes.Find(x => x.Code == o.PromoCode);
            double discount = promo == null ? 0 : Math.Min(o.TotalAmount * promo.Percent / 100, promo.MaxDiscount);
            if (promo != null)
            {
                Add($"Promo code {promo.Code}", -discount);
            }
            double taxable = o.TotalAmount - discount;
            foreach (var tax in p.Taxes)
            {
                Add($"{tax.Name} ({tax.Percent}%)", taxable * tax.Percent / 100);
            }
            Add("Paid from wallet", -(IsRunning(o) ? Math.Min(Balance(o.UserId, p.Id), taxable * p.MaxRedeemPercent / 100) : o.Redeemed));
            bill.Amount = Math.Round(bill.Component.Sum(c => c.Value), 2);
            return bill;
        }

        string BillRequest(int userId, int orderId, string mode)
        {
            var o = UserOrder(userId, orderId);
            var error = Open(o);
            if (error == null)
            {
                o.BillRequest = mode;
                Notify(userId, "Bill requested", $"Your request to pay by {mode} for order #{o.Id} is sent to the manager of {o.RestaurantName}. Bill amount {Money(Bill(o).Amount)}.");
            }
            return error;
        }

        static string Open(StoredOrder o) => o == null ? NoOrder : IsRunning(o) ? null : "The bill of this order is already settled.";

        string StartPayment(int orderId, string txnId)
        {
            var o = Orders.Find(x => x.Id == orderId);
            var error = Open(o);
            if (error == null)
            {
                o.TxnId = txnId;
            }
            return error;
        }

        // The restaurant side settles a running order (PD paid online, C completed at the counter): the wallet pays its part, the cashback is credited.
        public string Settle(StoredOrder o, string status)
        {
            if (Open(o) is string error)
            {
                return error;
            }
            var bill = Bill(o);
            var p = Find(o.RestaurantId);
            o.Redeemed = -bill.Component[^1].Value;
            o.Status = status;
            if (o.Redeemed > 0)
            {
                AddToWallet(o, -o.Redeemed, $"Paid for order #{o.Id} at {p.Name}");
            }
            AddToWallet(o, Math.Round(bill.Amount * p.CashbackPercent / 100, 2), $"{p.CashbackPercent}% cashback on order #{o.Id} at {p.Name}");
            return null;
        }

        void AddToWallet(StoredOrder o, double amount, string comment)
        {
            if (amount != 0)
            {
                var now = DateTime.Now;
                Wallet.Add(new WalletEntry
                {
                    UserId = o.UserId,
                    RestaurantId = o.RestaurantId,
                    Type = amount > 0 ? Enums.WalletTransactionType.Credit : Enums.WalletTransactionType.Debit,
                    Amount = amount,
                    Comment = comment,
                    TimeStamp = now,
                    DisplayDate = When(now)
                });
            }
        }

        double Balance(int userId, int restaurantId) => Math.Round(Wallet.Where(w => w.UserId == userId && w.RestaurantId == restaurantId).Sum(w => w.Amount), 2);

        UserWalletAppViewV2 WalletView(int userId)
        {
            var mine = Wallet.Where(w => w.UserId == userId).ToList();
            var running = Orders.Find(o => o.UserId == userId && IsRunning(o));
            return new UserWalletAppViewV2
            {
                TotalBalance = Math.Round(mine.Sum(w => w.Amount), 2),
                Balances = mine.Select(w => w.RestaurantId).Distinct().Select(id => new PartnerWalletDetail
                {
                    Name = Find(id).Name,
                    Balance = Balance(userId, id),
                    IsInUse = running?.RestaurantId == id
                }).ToList(),
                LatestTransaction = mine.OrderByDescending(w => w.TimeStamp).Take(10).Cast<WalletTransaction>().ToList(),
                QuadaTraDiscountPolicy = WalletPolicy,
                WalletInUseNote = running == null ? null : $"Your {running.RestaurantName} balance pays part of the bill of order #{running.Id}."
            };
        }

        // PayU: sha512(key|txnid|amount|productinfo|firstname|email|udf1|udf2..udf5|5 empty|salt) with udf1 = order id.
        GenericJSONResponse<string> PayUHash(StoredOrder o, Dictionary<string, string> d)
        {
            string error = o == null ? NoOrder
                : d.GetValueOrDefault("key") != PayUKey ? "Online payment is not set up for this merchant key."
                : !double.TryParse(d.GetValueOrDefault("amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out var amount) || amount != Bill(o).Amount ? "The bill amount has changed. Refresh the bill and pay again."
                : StartPayment(o.Id, d.GetValueOrDefault("txnid"));
            return error != null ? Fail<string>(error) : Ok(UtilityMethods.Generatehash512(string.Join("|",
                d["key"], d["txnid"], d["amount"], d.GetValueOrDefault("productDetail"), d.GetValueOrDefault("firstname"), d.GetValueOrDefault("email"), o.Id, "", "", "", "", "", "", "", "", "", PayUSalt)));
        }

        // PayU posts back here; the reverse hash must match before an order counts as paid.
        string PaymentReturn(IFormCollection f)
        {
            int.TryParse(f["udf1"], out var orderId);
            var o = Orders.Find(x => x.Id == orderId);
            var hash = UtilityMethods.Generatehash512(string.Join("|", PayUSalt, f["status"], "", "", "", "", "",
                f["udf5"], f["udf4"], f["udf3"], f["udf2"], f["udf1"], f["email"], f["firstname"], f["productinfo"], f["amount"], f["txnid"], f["key"]));
            int code = o == null || hash != f["hash"] || o.TxnId != f["txnid"] ? 2 : f["status"] == "success" && Settle(o, Constants.OrderPaymentDoneStatus) == null ? 0 : 1;
            return $"/payment/status?statuscode={code}&orderid={orderId}";
        }

        GenericJSONResponse<string> PaytmPayload(int userId, string reference)
        {
            int.TryParse(new string(reference.TakeWhile(char.IsDigit).ToArray()), out var orderId);
            var o = UserOrder(userId, orderId);
            var error = o == null ? NoOrder : StartPayment(orderId, reference);
            if (error != null)
            {
                return Fail<string>(error);
            }
            var body = $"ORDER_ID={reference}&CUST_ID={userId}&TXN_AMOUNT={Bill(o).Amount.ToString(CultureInfo.InvariantCulture)}";
            return Ok(body + "&CHECKSUMHASH=" + UtilityMethods.Generatehash512(body + "|" + PayUSalt));
        }

        class PaymentStart
        {
            public Dictionary<string, string> PayloadExtra { get; set; }
        }
    }
}
