/*
 * Drives a card that asks the user to rate items from an order. ShowRatingOption decides whether
 * to show it from the order's age and the share of items already rated, builds the prompt text,
 * and hands off to BuildRatingView, which sets visibility, text and click handlers. Rating tracks
 * an event and opens the bill summary for the order. Ask-later tracks an event, stores the order
 * id in shared preferences and hides the card. The Activity passed in serves both for preferences
 * and for starting screens.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using WelteRel.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoMex.Utility;

namespace WelteRel.ViewHolder
{
    public class RateOrderViewHolder
    {
        //For analytics
        readonly Android.App.Activity _context;
        /// <summary>
        /// This screen name is sent with each click event tracked from the card.
        /// </summary>
        readonly string _internalScreenName;
        readonly IAppAnalytics _appAnalytics;
        //Constructor
        public RateOrderViewHolder(Android.App.Activity context, View view,string screeName,IAppAnalytics appAnalytics, bool showHelpText = true)
        {
            _showHelpText = showHelpText;
            _context = context;
            _internalScreenName = screeName;
            _appAnalytics = appAnalytics;

            RateOrder = view.FindViewById<Button>(Resource.Id.btnRateOrder);
            RateOrderMessageOne = view.FindViewById<TextView>(Resource.Id.tvrate);
            RateOrderLayout = view.FindViewById<CardView>(Resource.Id.llRateOrder);
            RateOrderTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
            RateOrderNote = view.FindViewById<TextView>(Resource.Id.tvNote);
            AskMeLater = view.FindViewById<Button>(Resource.Id.bntUnrated);
        }

        public Button RateOrder { get; private set; }
        public Button AskMeLater { get; private set; }
        public CardView RateOrderLayout { get; private set; }
        public TextView RateOrderMessageOne { get; private set; }
        public TextView RateOrderNote { get; private set; }
        public TextView RateOrderTitle { get; private set; }
        /// <summary>
        /// Set once in the constructor and true by default. Each time the card is shown, it decides
        /// whether the fixed note text appears.
        /// </summary>
        readonly bool _showHelpText;
        /// <summary>
        /// Returns whether the card is shown. With the default threshold, the card appears only
        /// while fewer than 80 percent of the items are rated.
        /// </summary>
        public bool ShowRatingOption(OrderDetail orderSummary, string layoutTitle = null,int minPercentRated=80, bool showAskMeLaterOption=false, bool selfHideAfterClick=false)
        {
            string itemName = string.Empty;
            // Items with a null rating, or a score of zero or below, count as unrated.
            int totalRatedOrder = orderSummary.OrderItems.Count(x => x.Rating != null && x.Rating.Score > 0);
            // The denominator uses Distinct, so items that are equal under the item type's
            // equality count once. With no items it is zero.
            int totalDistinctOrder = orderSummary.OrderItems.Distinct().Count();

            bool show = false;
            // The card shows only within 7 days of ISTOrderTime and below the rated share. With 3
            // of 5 items rated the share is 60, under 80, so it shows; with 4 of 5 it is 80, not
            // under, so it stays hidden. With no items, 0/0 is NaN, comparisons with NaN are
            // false, and the card stays hidden.
            if (DateTime.Now.Subtract(orderSummary.ISTOrderTime).TotalDays < 7 && ((double)totalRatedOrder / totalDistinctOrder * 100) < minPercentRated)
            {
                show = true;
            }
            var guessCount = 2;

            // Only the two most expensive item names appear in the prompt.
            if (orderSummary.OrderItems.Count > guessCount)
            {
                // For prices 300, 250, 120 and 90, this gives the two dearest names joined by a
                // comma, then "and 2 other item(s)".
                itemName = string.Format("{0} and {1} other item(s)", string.Join(",", orderSummary.OrderItems.OrderByDescending(x => x.Price).Take(guessCount).Select(x => x.Name)), orderSummary.OrderItems.Count - guessCount);
            }
            else if (orderSummary.OrderItems.Count == guessCount)
            {
                itemName = string.Join(" and ", orderSummary.OrderItems.OrderByDescending(x => x.Price).Take(guessCount).Select(x => x.Name));
            }
            else if (orderSummary.OrderItems.Count == 1)
            {
                // With one item, its name is used; with none, itemName stays empty.
                itemName = orderSummary.OrderItems.First().Name;
            }

            // string.Compare returns 0 only for equal strings, so any other status, null included,
            // gets the current-order wording.
            if (string.Compare(orderSummary.Status, Constants.OrderCompletedStatus) == 0)//Order is completed
            {
                // For completed orders, the prompt adds the order date formatted as day, short
                // month and short weekday.
                BuildRatingView(show, string.Format("Did you like {0} on your last order ({1})?", itemName, orderSummary.Date.ToString("dd MMM, ddd")), orderSummary.Id, "Completed", orderSummary.RestaurantName, layoutTitle, showAskMeLaterOption, selfHideAfterClick);
            }
            else
            {
                BuildRatingView(show, string.Format(@"Do you like {0} on your current order?", itemName), orderSummary.Id, "Confirmed", orderSummary.RestaurantName, layoutTitle, showAskMeLaterOption, selfHideAfterClick);
            }
            return show;
        }

        /// <summary>
        /// With show false, every part of the card is hidden and the other arguments are ignored.
        /// </summary>
        public void BuildRatingView(bool show, string message = null, int orderId = 0, string status = null, string restaurantName = null, string layoutTitle = null, bool showAskMeLaterOption = false, bool selfHideAfterClick = false)
        {
            if (show)
            {
                RateOrder.Visibility = ViewStates.Visible;
                RateOrderMessageOne.Visibility = ViewStates.Visible;
                RateOrderLayout.Visibility = ViewStates.Visible;
                RateOrderTitle.Visibility = ViewStates.Visible;
                if (showAskMeLaterOption)
                {
                    AskMeLater.Visibility = ViewStates.Visible;
                }
                else
                {
                    AskMeLater.Visibility = ViewStates.Gone;
                }

                // Tapping ask-later records the order id with the analytics event, saves that id
                // under RATE_ORDER_LATER_ORDER_ID_KEY, then hides the card.
                AskMeLater.Click += (o, e) =>
                {
                    //Track
                    Dictionary<string, string> customParam = new Dictionary<string, string> { { "quadatra_order_id", orderId.ToString() } };
                    _appAnalytics.TrackClickEvent("AskMeLaterRateOrder", _internalScreenName, customParam);

                    var editor = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(_context).Edit();
                    editor.PutInt(Constants.RATE_ORDER_LATER_ORDER_ID_KEY, orderId);
                    // Apply updates the in-memory preferences at once and writes to disk in the
                    // background, so the click handler does not wait on storage.
                    editor.Apply();
                    BuildRatingView(false,null,0,null,null);
                }; 

                
                if (_showHelpText)
                {
                    RateOrderNote.Visibility = ViewStates.Visible;
                    RateOrderNote.Text = $"Your rating of items would help create a platform for genuine item wise ratings.";
                }
                else
                {
                    RateOrderNote.Visibility = ViewStates.Gone;
                }
                RateOrderMessageOne.TextFormatted = AndroidBasedMethods.FromHtml(message);
                // A null or empty layoutTitle keeps the title text the view already has.
                if (!string.IsNullOrEmpty(layoutTitle))
                {
                    RateOrderTitle.Text = layoutTitle;
                }
                RateOrder.Click += (a, b) =>
                {
                    // When asked to, the card hides itself before the bill summary opens. This
                    // event carries no order id.
                    if (selfHideAfterClick)
                    {
                        BuildRatingView(false,null,0,null,null, null, false, false);
                    }
                    _appAnalytics.TrackClickEvent("RateOrder", _internalScreenName, null);                    
                    StartBillSummaryActivity(orderId);                    
                };                
            }
            else
            {
                RateOrder.Visibility = ViewStates.Gone;
                RateOrderMessageOne.Visibility = ViewStates.Gone;
                RateOrderLayout.Visibility = ViewStates.Gone;
                RateOrderTitle.Visibility = ViewStates.Gone;
                RateOrderNote.Visibility = ViewStates.Gone;
                AskMeLater.Visibility = ViewStates.Gone;                
            }
        }        

        public void StartBillSummaryActivity(int orderId)
        {
            var intent = new Android.Content.Intent(_context, typeof(WelteRel.Activities.BillSummaryActivity));
            intent.PutExtra("orderid", orderId);
            // With ClearTop, if BillSummaryActivity is already in the task, the activities above
            // it are closed rather than another copy being stacked over them.
            intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
            _context.StartActivity(intent);
        }
    }
}
