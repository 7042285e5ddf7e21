/*
 * Feedback record that ties a user and a restaurant together by id and name, with an open
 * string-to-object Meta dictionary for extra values.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class WasItHelpfulFeedback
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string RestaurantName { get; set; }
        public int RestaurantId { get; set; }
        public Dictionary<String, Object> Meta { get; set; }

        /// <summary>
        /// Leaves all properties at their defaults, including a null Meta, for use with property
        /// setting.
        /// </summary>
        public WasItHelpfulFeedback()
        {

        }
        /// <summary>
        /// Sets the four identity fields only; Meta stays null.
        /// </summary>
        public WasItHelpfulFeedback(int userId, string userName, int restaurantId, string restaurantName)
        {
            this.UserId = userId;
            UserName = userName;
            RestaurantId = restaurantId;
            RestaurantName = restaurantName;
        }
    }
}
