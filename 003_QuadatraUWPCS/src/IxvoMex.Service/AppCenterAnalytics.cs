/*
 * Sends App Center analytics events and error reports, adding the current user, restaurant and
 * order context held in four mutable fields. The timing methods turn a tick count into whole
 * seconds and pick a bucketed event name from fixed thresholds. They then send a second,
 * unbucketed summary event. Every non-error event goes through TrackEvent, which skips sending for
 * a fixed set of mobile numbers in production, except for events named AppException. TrackEvent
 * and TrackException both call AddAvailableInfo, which adds context keys only when they are
 * absent, so values the caller supplies are kept. Refresh replaces the context after construction,
 * but the production flag cannot change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using IxvoMex.Model.Interfaces;

namespace IxvoMex.Service
{
    public class AppCenterAnalytics : IAppAnalytics
    {
        /// <summary>
        /// _userId, _selectedRestaurantId and _currentOrderId feed AddAvailableInfo, which leaves
        /// out values of zero or below. _userMobileNumber is read only by FilterThisUser. Refresh
        /// overwrites all four.
        /// </summary>
        int _userId;
        string _userMobileNumber;
        int _selectedRestaurantId;
        int _currentOrderId; 
        /// <summary>
        /// Set once in the constructor; when false, FilterThisUser never filters anyone.
        /// </summary>
        private readonly bool _isProd;

        public AppCenterAnalytics(bool isProd, int userId, string userMobileNumber, int selectedRestaurantId, int currentOrderId)
        {
            _userId = userId;
            _isProd = isProd;
            _userMobileNumber = userMobileNumber;
            _selectedRestaurantId = selectedRestaurantId;
            _currentOrderId = currentOrderId;          
        }

        /// <summary>
        /// apiExecutionTime is in ticks, and integer division truncates it to whole seconds before
        /// bucketing. For example, 149,999,999 ticks is 14 seconds and lands in the second bucket,
        /// while 150,000,000 ticks is 15 seconds and lands in the third.
        /// </summary>
        public void TrackApiCall(string apiName, string method, string networkType, string appVerion, long apiExecutionTime)
        {
            var timeInSeconds = apiExecutionTime / TimeSpan.TicksPerSecond;
            
            var customerAttribute = new Dictionary<string, string> {
                {"quadatra_name", apiName},
                {"quadatra_httptype",method},
                {"quadatra-appversion", appVerion},
                {"quadatra_network_type", networkType}
            };

            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration", timeInSeconds},
            };

            // The thresholds are checked in order, so each branch covers what the earlier ones
            // left: under 5, 5 to 14, 15 to 19, 20 to 30, 31 to 45, and above 45 seconds.
            if (timeInSeconds < 5)
            {
                TrackEvent("Api-Less-Then-5-Sec", customerAttribute, customMeasurement);
            }
            else if (timeInSeconds < 15)
            {
                TrackEvent("Api-10-To-14-Sec", customerAttribute, customMeasurement);
            }
            else if (timeInSeconds < 20)
            {
                TrackEvent("Api-15-To-19-Sec", customerAttribute, customMeasurement);
            }
            else if (timeInSeconds <= 30)
            {
                TrackEvent("Api-20-To-30-Sec", customerAttribute, customMeasurement);
            }
            else if (timeInSeconds <= 45)
            {
                TrackEvent("Api-31-To-45-Sec", customerAttribute, customMeasurement);
            }
            else 
            {
                TrackEvent("More-Than-45-Sec", customerAttribute, customMeasurement);
            }
            // Sent on every call in addition to the bucket event, with the same attribute
            // dictionary. AddAvailableInfo finds its keys already present this second time, so
            // nothing is added twice.
            TrackEvent("ApiCalled", customerAttribute, customMeasurement);
        }

        /// <summary>
        /// When the caller passes a dictionary, it is changed in place. It must not already contain
        /// quadatra_name, or quadatra_screen_name when the screen name is non-blank, because Add
        /// throws on a duplicate key.
        /// </summary>
        public void TrackClickEvent(string name, string screenName = null, Dictionary<string, string> customAttribute = null)
        {
            if(customAttribute == null)
            {
                customAttribute = new Dictionary<string, string>();
            }

            customAttribute.Add("quadatra_name", name);

            if (!string.IsNullOrWhiteSpace(screenName))
            {
                customAttribute.Add("quadatra_screen_name", screenName);
            }

            // This is the same test as the blank check above, so the screen-qualified name, e.g.
            // CLICK-Home-Search, is used exactly when quadatra_screen_name was added.
            if (screenName != null && screenName.Trim().Length > 0)
            {
                TrackEvent("CLICK-" + screenName + "-" + name, customAttribute);
            }
            else
            {
                TrackEvent("CLICK-" + name, customAttribute);
            }

            // A generic companion event sent after the specific one. It shares the dictionary the
            // first TrackEvent call already filled with context.
            TrackEvent("ClickEvent", customAttribute);
        }

        /// <summary>
        /// totalTimeSpent arrives in ticks and is truncated to whole seconds before it goes into
        /// the measurement.
        /// </summary>
        public void TrackAppScreen(string screenName, long totalTimeSpent)
        {
            totalTimeSpent = totalTimeSpent / TimeSpan.TicksPerSecond;
            var customerAttribute = new Dictionary<string, string> { { "quadatra_name", screenName } };

            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration", totalTimeSpent}
            };
            TrackEvent("Screen", customerAttribute, customMeasurement);
        }

        /// <summary>
        /// The central sending path for all non-error events. An event is sent when the current
        /// user is not filtered, or when its name equals AppException ignoring case, so that event
        /// gets through even for filtered users.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> customAttribute = null, Dictionary<string, double> customMeasuremenet = null)
        {
            if(customAttribute == null)
            {
                customAttribute = new Dictionary<string, string>();
            }

            if (!FilterThisUser() || string.Compare("AppException", eventName, true) == 0)
            {
                // Context is added only for events that are actually sent, and it goes into the
                // same dictionary the caller passed.
                AddAvailableInfo(customAttribute);
                Analytics.TrackEvent(eventName, customAttribute);
            }
        }

        /// <summary>
        /// Not subject to FilterThisUser, so errors are reported to Crashes for every user. A
        /// quadatra_error_method from the caller is kept; otherwise it becomes
        /// screenName-methodName, e.g. MenuService-GetMenuAutoComplete.
        /// </summary>
        public void TrackException(Exception ex, string screenName, string methodName, Dictionary<string, string> customAttribute = null)
        {
            if(customAttribute == null)
            {
                customAttribute = new Dictionary<string, string>();
            }

            if (!customAttribute.ContainsKey("quadatra_error_method"))
            {
                customAttribute.Add("quadatra_error_method", screenName + "-" + methodName);
            }
            AddAvailableInfo(customAttribute);
            Crashes.TrackError(ex, customAttribute);
        }

        /// <summary>
        /// Ticks are truncated to whole seconds, as in TrackAppScreen.
        /// </summary>
        public void TrackMenuCategoryVisit(string name, long totalTimeSpent)
        {
            totalTimeSpent = totalTimeSpent / TimeSpan.TicksPerSecond;
            var customerAttribute = new Dictionary<string, string> { { "quadatra_name", name } };

            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration", totalTimeSpent}
            };
            TrackEvent("MenuCategoryVisit", customerAttribute,customMeasurement);
        }

        /// <summary>
        /// The retry count goes as a string attribute and the duration, in whole seconds, as a
        /// measurement.
        /// </summary>
        public void TrackMobileVerification(long duration, int numberOfTry)
        {
            duration = duration / TimeSpan.TicksPerSecond;
            var customerAttribute = new Dictionary<string, string> {
                {"quadatra_number_of_retry", numberOfTry.ToString()}
            };

            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration", duration}
            };
            TrackEvent("MobileVerification", customerAttribute, customMeasurement);
        }

        /// <summary>
        /// Minutes come from the truncated seconds. 479 seconds gives 7 minutes and selects the
        /// 5-To-7 event; 480 seconds gives 8 and selects 8-To-10; 660 seconds (11 minutes) falls to
        /// the last bucket.
        /// </summary>
        public void TrackOrder( int orderId, bool isReOrder, int totalItems, long duration)
        {
            var timeInSeconds = duration / TimeSpan.TicksPerSecond;
            var timeInMinutes = timeInSeconds / 60;
            
            var customerAttribute = new Dictionary<string, string>
            {
                {"quadatra_order_id",orderId.ToString()},
                {"quadatra_is_reorder", isReOrder.ToString() }
            };
            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration",timeInSeconds},
                {"quadatra_total_item_ordered",totalItems }
            };

            if (timeInMinutes < 5)
            {
                TrackEvent("OrderDuration-Less-Than-5-Min", customerAttribute, customMeasurement);
            }
            else if (timeInMinutes < 8)
            {
                TrackEvent("OrderDuration-5-To-7-Min", customerAttribute, customMeasurement);
            }
            else if (timeInMinutes <= 10)
            {
                TrackEvent("OrderDuration-8-To-10-Min", customerAttribute, customMeasurement);
            }
            else 
            {
                TrackEvent("OrderDuration-More-Than-10-Min", customerAttribute, customMeasurement);
            }
            TrackEvent("Order", customerAttribute, customMeasurement);
        }

        /// <summary>
        /// Buckets by whole minutes: below 2, 2 to 4, and 5 or more. The third condition is always
        /// true when reached, so exactly one bucket event comes before the Registration event.
        /// </summary>
        public void TrackRegistrationMode(string mode, long duration)
        {
            var timeInSeconds = duration / TimeSpan.TicksPerSecond;
            var timeInMinutes = timeInSeconds / 60;

            var customerAttribute = new Dictionary<string, string> {
                {"quadatra_mode",mode}
            };

            var customMeasurement = new Dictionary<string, double>
            {
                {"quadatra_duration", timeInSeconds}
            };

            if (timeInMinutes < 2)
            {
                TrackEvent("RegistrationDuration-Less-Than-2-Min", customerAttribute, customMeasurement);
            }
            else if (timeInMinutes < 5)
            {
                TrackEvent("RegistrationDuration-2-To-4-Min", customerAttribute, customMeasurement);
            }
            else if (timeInMinutes >= 5)
            {
                TrackEvent("RegistrationDuration-More-Than-5-Min", customerAttribute, customMeasurement);
            }
            TrackEvent("Registration", customerAttribute, customMeasurement);
        }

        /// <summary>
        /// The restaurant id is passed explicitly, so AddAvailableInfo keeps this id rather than
        /// adding the stored _selectedRestaurantId.
        /// </summary>
        public void TrackRestaurantVisit(int restaurnatId, string restaurantName)
        {
            var customerAttribute = new Dictionary<string, string> {
                {"quadatra_name", restaurantName},
                {"quadatra_selected_restaurant_id", restaurnatId.ToString()}
            };
            
            TrackEvent("RestaurantVisit", customerAttribute);
            
        }      
       

        /// <summary>
        /// Returns true only in production, and only when the stored mobile number matches an entry
        /// of the fixed list; a null number matches none.
        /// </summary>
        public bool FilterThisUser()
        {
            if (_isProd)
            {
                if(new List<string>() {"5550100001", "5550100002", "5550100003", "5550100004", "5550100005", "5550100006", "5550100007", "5550100008" }.Contains(_userMobileNumber))
                {
                    return true;
                }    
            }

            return false;
        }

        /// <summary>
        /// Adds quadatra_user_id for a positive user id, or quadatra_user_authenticated set to
        /// False otherwise, then the restaurant and order ids when they are positive. Each key is
        /// added only if absent. This keeps caller values and lets the same dictionary pass through
        /// here more than once without a duplicate-key exception.
        /// </summary>
        void AddAvailableInfo(Dictionary<string, string> customAttribute)
        {
            if (_userId > 0)
            {
                if (!customAttribute.ContainsKey("quadatra_user_id"))
                {
                    customAttribute.Add("quadatra_user_id", _userId.ToString());
                }
            }
            else
            {
                if (!customAttribute.ContainsKey("quadatra_user_authenticated"))
                {
                    customAttribute.Add("quadatra_user_authenticated", false.ToString());
                }
            }

            if(_selectedRestaurantId > 0 && !customAttribute.ContainsKey("quadatra_selected_restaurant_id"))
            {
                customAttribute.Add("quadatra_selected_restaurant_id", _selectedRestaurantId.ToString());
            }

            if(_currentOrderId > 0 && !customAttribute.ContainsKey("quadatra_selected_order_id"))
            {
                customAttribute.Add("quadatra_selected_order_id", _currentOrderId.ToString());
            }
        }

        /// <summary>
        /// Replaces the context used by later events; events already sent are unaffected, and the
        /// production flag from the constructor stays as it was.
        /// </summary>
        public void Refresh(int userId, string userMobileNumber, int restaurantId, int currentOrderId)
        {
            _userId = userId;
            _userMobileNumber = userMobileNumber;
            _selectedRestaurantId = restaurantId;
            _currentOrderId = currentOrderId;
        }
    }
}
