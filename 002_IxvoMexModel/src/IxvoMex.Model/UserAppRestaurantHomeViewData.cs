/*
 * Data shapes for a restaurant home view: a generic card with title, image, text, note and action
 * buttons, and an aggregate holding the restaurant, the user's latest order, wallet, feedback
 * questions, menu category cards, visibility flags, several named cards and a partner list.
 * Neither class has logic or a constructor, so every list, card and reference starts null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class UserAppRestaurantHomeCardData
    {
        public string Title { get; set; }
        public string ImagePath { get; set; }
        public string Text { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Keys and values are both strings, with one entry per button.
        /// </summary>
        public Dictionary<String, String> ActionButtons { get; set; }
    }

    public class UserAppRestaurantHomeViewData
    {
        public Restaurant RestaurantDetail { get; set; }
        public OrderDetail UserLatestOrderDetail { get; set; }
        public UserWalletAppViewV2 UserWalletV2 { get; set; }
        public List<FeedbackQA> AppFeedbackQuestion { get; set; }
        public List<UserAppRestaurantHomeCardData> MenuCategoryCardList { get; set; }
        /// <summary>
        /// ShowRestaurantFeedbackRatingCard pairs with RestaurantFeedbackRatingCardImagePath, and
        /// ShowRateUsCard pairs with RateUsMessage.
        /// </summary>
        public bool ShowOrderRatingCard { get; set; }
        public bool ShowRestaurantFeedbackRatingCard { get; set; }
        public string RestaurantFeedbackRatingCardImagePath { get; set; }
        public bool ShowRateUsCard { get; set; }
        public string RateUsMessage { get; set; }
        public UserAppRestaurantHomeCardData StatusCard { get; set; }
        public UserAppRestaurantHomeCardData QuickInfoCard { get; set; }
        public UserAppRestaurantHomeCardData ExternalNavigationCard { get; set; }
        public UserAppRestaurantHomeCardData UpdateProfileCard { get; set; }
        /// <summary>
        /// OurPartnersCard sits beside PartnersList, which holds full Restaurant objects.
        /// </summary>
        public UserAppRestaurantHomeCardData OurPartnersCard { get; set; }
        public List<Restaurant> PartnersList { get; set; }
    }
}
