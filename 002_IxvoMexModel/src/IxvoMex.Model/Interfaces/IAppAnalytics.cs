/*
 * Analytics contract: implementations receive user, mobile number, restaurant and current order
 * identifiers through Refresh, and record named events, exceptions, API call timings, screen time,
 * orders, registration mode and clicks through the Track methods. The optional dictionary and
 * screen-name parameters default to null, so callers may omit them.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model.Interfaces
{
    public interface IAppAnalytics
    {
        void Refresh(int userId, string userMobileNumber, int restaurantId, int currentOrderId);
        /// <summary>
        /// Properties map string to string, while measurements map string to double for numeric
        /// values.
        /// </summary>
        void TrackEvent(string eventName, Dictionary<String, String> eventProperties = null, Dictionary<String, double> eventMeasurements = null);
        void TrackException(Exception ex, String screenName, String methodName, Dictionary<String, String> customAttribute = null);
        void TrackApiCall(string apiName, string method, string networkType, string appVerion, long apiExecutionTime);
        void TrackAppScreen(string screenName, long totalTimeSpent);
        void TrackOrder(int orderId, bool isReOrder, int totalItems, long duration);
        void TrackRegistrationMode(string mode, long duration);
        void TrackClickEvent(String name, String screenName = null, Dictionary<String, String> customAttribute = null);
    }
}
