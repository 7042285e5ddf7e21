/*
 * Holds the fixed strings the app shares: user-facing messages, keys for intents, preferences and
 * notifications, order status codes, a currency symbol and a highlight colour. Nothing here is
 * computed. UtilityMethods reads StandoutTextColor to build highlighted HTML.
 */
namespace IxvoMex.Utility
{
    public static class Constants
    {
        /// <summary>
        /// This is a read-only property rather than a const, so it cannot appear in a switch case,
        /// an attribute or a default parameter value, although every call returns the same literal.
        /// </summary>
        public static string NEW_FCMId { get { return "NewFCMToken"; } }

        /// <summary>
        /// Each const is copied into calling code when that code compiles, so callers in other
        /// assemblies keep the old text until they are rebuilt.
        /// </summary>
        public const string gpsStatus = "Enable GPS on your device to search for restaurants around your location or search for restaurants through the search box. Click anywhere on the background to continue.";
        public const string bookingMessage = "Booking request is pending for approval from the restaurant. You will be notified once it has been confirmed.";
        public const string placeOrder = "Your order has been placed and will be served soon.";
        /// <summary>
        /// It starts with a period and a space, so it only reads correctly when appended to text
        /// that comes before it.
        /// </summary>
        public const string saveOrder = ". Use this order id to place the order.";
        public const string updateOrder = "Your order has been updated successfully.";
        public const string MEET_VERB = "meet";
        
        /// <summary>
        /// Extras are looked up by exact string, so the sender and the receiver must use the same
        /// constant.
        /// </summary>
        public const string selectedRestaurantIdIntentKey = "selectedRestaurantId";
        public const string selectedRestaurantNameIntentKey = "selectedRestaurantName";
        public const string selectedRestaurantContactNumberIntentKey = "selectedRestaurantContactNumber";

        public const string DeviceGCMRegistrationPrefKey = "registration_id";

        public const string LoggingTag = "QuadaTra";

        public const string ExceptionGenericMessage = "Something went wrong! Please try again.";
        public const string ExceptionGenericTitle = "Oops!";

        public const string SelectText = "--Select--";
        public const string NoInternetMessage = "An active internet connection could not be detected. Check settings and try again.";

        public const string ApiCallTookLongTimeErrorMessage = "Oops! Your request took longer than normal. Please try again.";

        public const string MustUpgradeMessage = "QuadaTra has undergone major changes and you must update it to continue using it.";
        public const string SelectOneMenuItemMessage = "Add at least one item to place an order.";
        public const string SelectOneMenuItemMessageOrderSummary = "There are no new items added to the cart. Do you want to add items now?";

        public const string OldandNewSamePassowordErrorMessage = "New password and old password cannot be the same.";
        public const string PasswordUpdatedMessage = "Password updated successfully.";
        public const string PasswordNotUpdatedErrorMessage = "We were not able to update the password. Make sure your current password is correct. Please try again.";
        public const string PasswordsNotMatchingErrorMessage = "New password and confirm new password should match.";
        /// <summary>
        /// The six-character minimum lives only in this text, so any length check elsewhere must be
        /// kept in step with it by hand.
        /// </summary>
        public const string MinLengthPasswordErrorMessage = "Password should be at least 6 characters.";

        public const string EnterAllFields = "All fields are mandatory.";
        public const string ForgotPasswordVerfiicationCodeSent = "Verification code sent to your registered number.";
        public const string ForgotPasswordErrorMessage = "Either email id does not exist or you have requested for a code sometime back. Wait for 30 seconds.";
        public const string ForgotPasswordEnterEmailid = "Enter email id to get verification code.";
        public const string GooglePlusLoginFailedMessage = "Registration failed! Email Id already registered.";

        public const string PayBillInAppNotAvailableMessage = "Bill payment facility to come soon on QuadaTra! Pay the bill directly to the restaurant as of now.";

        public const string ITEMADDEDTOAST = "Item added to cart";
        public const string ITEMREMOVEDTOAST = "Item removed from cart";

        /// <summary>
        /// This is a display word, separate from the order status code "A" in OrderConfirmedStatus,
        /// and the two are not interchangeable.
        /// </summary>
        public const string ORDERCONFIRMEDSTATUS = "Confirmed";

        public const string ORDERSTATUSKEYCATEGORY = "order_status_category";
        public const string NOTIFICATIONIDKEYNAME = "notificaitonid";
        public const string FROMPUSHNOTIFICATION = "frompushnotification";

        /// <summary>
        /// Status codes are compared as exact strings. All are one letter except payment done,
        /// which is "PD", so a check on the first character alone would mistake it for pending "P".
        /// </summary>
        public const string OrderPendingStatus = "P";
        public const string OrderConfirmedStatus = "A";
        public const string OrderCompletedStatus = "C";
        public const string OrderSavedStatus = "S";
        public const string OrderPaymentDoneStatus = "PD";
        public const string OrderRejectedStatus = "R";

        public const string SHOW_APP_FEEDBACK_DIALOG = "showAppFeedbackDialog";
        /// <summary>
        /// This is a static field, not a const, so it is read at run time and cannot be used where
        /// a compile-time constant is required.
        /// </summary>
        public static string SHOW_RATE_US_PLAYSTORE = "rate_us_on_play_store";
        public const string RupeeSymbol = "₹";
        /// <summary>
        /// GetStandOutTextHtml puts this hex RGB colour into a font tag.
        /// </summary>
        public const string StandoutTextColor = "#3C9910";

        public const string RATE_ORDER_LATER_ORDER_ID_KEY = "rate_order_later_order_id";

        /// <summary>
        /// These are preference keys, so changing a value here leaves settings saved under the old
        /// key unreachable.
        /// </summary>
        public const string IS_MOBILE_VERIFIED_PREF_KEY = "mobileverified_user";
        public const string USER_MOBILE_NUMBER_PREF_KEY = "mobile_number";

        public const string IS_MOBILE_NUMBER_AUTO_APPROVED_PREF_KEY = "mobileautoapproved_user";
    }
}
