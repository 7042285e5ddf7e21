/*
 * Previews an item's image in a dialog and collects a yes/no "was this helpful" vote for it.
 * OnCreateView loads the first entry's path with Picasso and, when there is exactly one entry,
 * uses that entry's value as the dialog title. It wires both vote icons to
 * CaptureWasHelpfulFeedback, which hides the icons, thanks the user and sends the vote through
 * UserServices. Without image paths, as with the parameterless constructor, the dialog dismisses
 * itself.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using IxvoMex.Service;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static IxvoMex.Utility.Constants;

namespace WelteRel.DialogFragment
{
    public class ImagePreviewDialogFragment : AppCompatDialogFragment
    {
        /// <summary>
        /// Resolves to the currently attached activity each time it is read, not to the constructor
        /// argument.
        /// </summary>
        private Activity _context => Activity;
        /// <summary>
        /// Each Key is an image path; the Value of a single entry becomes the title.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _imagePaths;
        private readonly string _itemId;
        private readonly string _itemName;
        private TextView _wasThisHelpfulText;
        private ImageView _wasThisHelpfulYes;
        private ImageView _wasThisHelpfulNo;
        readonly string _description;
        readonly int _userId;
        readonly string _userName;
        readonly IHttpClient _httpClient;
        readonly IAppAnalytics _appAnalytics;

        public ImagePreviewDialogFragment(Activity context, IHttpClient httpClient, IAppAnalytics appAnalytics,int userId, string userName, string itemId, string itemName, List<KeyValuePair<string,string>> imagePaths, string description)
        {
            _imagePaths = imagePaths;
            _itemId = itemId;
            _itemName = itemName;
            _description = description;
            _userId = userId;
            _userName = userName;
            _httpClient = httpClient;
            _appAnalytics = appAnalytics;
        }

        /// <summary>
        /// Android recreates fragments through a parameterless constructor; an instance built this
        /// way has no image paths and closes itself in OnCreateView.
        /// </summary>
        public ImagePreviewDialogFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Retaining the instance keeps the constructor-supplied fields across configuration
            // changes.
            RetainInstance = true;
            // After Dismiss, returning null gives the dialog no view.
            if (_imagePaths == null)
            {
                Dismiss();
                return null;
            }
            View rootView = inflater.Inflate(Resource.Layout.Preview, container, false);
            var imagePreview = rootView.FindViewById<ImageView>(Resource.Id.imagePreview);
            var title = rootView.FindViewById<TextView>(Resource.Id.dialog_title);
            _wasThisHelpfulText = rootView.FindViewById<TextView>(Resource.Id.wasThisHelpfulTextPhoto);
            _wasThisHelpfulYes = rootView.FindViewById<ImageView>(Resource.Id.wasThisHelpfulYesPhoto);
            _wasThisHelpfulNo = rootView.FindViewById<ImageView>(Resource.Id.wasThisHelpfulNoPhoto);
            var details = rootView.FindViewById<TextView>(Resource.Id.imageDescription);

            // With no description, the view keeps whatever visibility the layout gives it.
            if (!String.IsNullOrWhiteSpace(_description))
            {
                details.Visibility = ViewStates.Visible;
                details.Text = _description;
            }

            // Only the first image is loaded even when several paths are given; more than one
            // entry gives the title "Preview".
            title.Text = _imagePaths.Count == 1 ? _imagePaths[0].Value : "Preview";


            Square.Picasso.Picasso.Get()
           .Load(_imagePaths[0].Key)
           .Fit()
           .Placeholder(Resource.Drawable.icon_loder)
           .Into(imagePreview);

            _wasThisHelpfulYes.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback(true).ConfigureAwait(false);
            };

            _wasThisHelpfulNo.Click += async (o, e) =>
            {
                await CaptureWasHelpfulFeedback(false).ConfigureAwait(false);
            };

            return rootView;
        }

        /// <summary>
        /// The vote is sent after the UI already says thanks; a false result from the service is
        /// only tracked in analytics, and the icons stay hidden.
        /// </summary>
        async Task CaptureWasHelpfulFeedback(bool state)
        {
            var meta = new Dictionary<string, object>();
            // Meta is handed over by reference, so the entries added after this initializer still
            // go out with the feedback.
            var feedback = new WasItHelpfulFeedback()
            {
                UserId = _userId,
                UserName = _userName,
                RestaurantName = DataHolder.GetInstance.SelectedRestaurantName,
                RestaurantId = DataHolder.GetInstance.GetSelectedRestauratId(_context),
                Meta = meta,
            };
            meta.Add("For", "Photo");
            meta.Add("ItemId", _itemId);
            meta.Add("WasHelpful", state);
            meta.Add("ItemName", _itemName);
            // Hides all three views; the next lines then bring back just the text, with the
            // thank-you message.
            ToggleWasThisHelpfulVisiblity(false);
            _wasThisHelpfulText.Visibility = ViewStates.Visible;
            _wasThisHelpfulText.Text = "Thanks for your feedback";
            var responseStatus = await new UserServices(_httpClient, _appAnalytics)
                .CaptureWasItHelpfulFeedback(feedback).ConfigureAwait(true);
            if (!responseStatus)
            {
                _appAnalytics.TrackException(new Exception("CaptureWasItHelpfulFeedback Photo Error"), _context?.Title, "PhotoCaptureWasHelpfulFeedback");
            }
        }

        /// <summary>
        /// Invisible rather than Gone keeps the views' space, so the layout does not shift.
        /// </summary>
        private void ToggleWasThisHelpfulVisiblity(bool state)
        {
            _wasThisHelpfulNo.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
            _wasThisHelpfulYes.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
            _wasThisHelpfulText.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
