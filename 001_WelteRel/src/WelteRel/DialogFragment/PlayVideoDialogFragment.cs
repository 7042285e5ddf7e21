/*
 * Plays a video from a path inside a dialog and, once playback has begun, asks whether it was
 * helpful and posts the answer. When the connection is judged fast, OnCreateView sets the video
 * source, registers this fragment as the prepared listener so playback starts as soon as the
 * player is ready, and starts a 200 ms timer. On each tick CheckVideoStartedPlaying does one of
 * two things. If playback has started, it reveals replay and the helpful prompt and records a
 * load-time bucket. If not, it counts down a five-second display counter, allowing one retry round
 * before giving up. System.Timers ticks arrive off the UI thread, so view updates are posted with
 * RunOnUiThread, and OnDestroyView stops the timer.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelteRel.Utility;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using System;
using System.Collections.Generic;
using System.Timers;

namespace WelteRel.DialogFragment
{
    public class PlayVideoDialogFragment : AppCompatDialogFragment, MediaPlayer.IOnPreparedListener
    {
        /// <summary>
        /// Seconds shown in the loading label. It drops by 0.2 each tick and resets to 5 once it
        /// goes below zero, which also counts a retry round.
        /// </summary>
        private double _counter = 5;
        private readonly string _videoPath;
        private readonly string _title;
        private TextView _loadingMessage;
        private TextView _wasThisHelpfulText;
        private ImageView _wasThisHelpfulYes;
        private ImageView _wasThisHelpfulNo;
        
        private VideoView _video;
        private Button _replay;
        /// <summary>
        /// Set just before the timer starts; VideoPostVisiblitySetup measures load time from here.
        /// </summary>
        private DateTime _videoRequestStartTime;
        private readonly Timer _timer;
        private readonly Activity _activity;
        /// <summary>
        /// Tick period; each tick subtracts 200/1000.0 = 0.2 from the counter.
        /// </summary>
        private const int timerIntervalMS = 200;
        /// <summary>
        /// Number of countdown rounds that ran out: 0 shows "Loading", 1 shows "Trying harder", and
        /// 2 gives up.
        /// </summary>
        private int retryNumber;
        private readonly int _userId;
        private readonly string _userName;
        private readonly string _itemId;
        private readonly string _itemName;
        private readonly IHttpClient _httpClient;
        private readonly IAppAnalytics _appAnalytics;

        /// <summary>
        /// The timer is created and subscribed here but only started in OnCreateView, and only on a
        /// fast connection.
        /// </summary>
        public PlayVideoDialogFragment(Activity activity,int userId, string userName, IHttpClient httpClient, IAppAnalytics appAnalytics, string itemId,string itemName,string videoPath, string title, string screenName, bool showKeyboard = false)
        {
            _activity = activity;
            _videoPath = videoPath;
            _title = title;
            _itemId = itemId;
            _itemName = itemName;
            _timer = new Timer(timerIntervalMS);
            _timer.Elapsed += CheckVideoStartedPlaying;
            _userId = userId;
            _userName = userName;
            _httpClient = httpClient;
            _appAnalytics = appAnalytics;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retaining the instance keeps the counter, timer and start time across configuration
            // changes.
            RetainInstance = true;
            SetStyle((int) DialogFragmentStyle.NoTitle,Resource.Style.AppAlertDialog);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.play_video, container, false);
            _video = view.FindViewById<VideoView>(Resource.Id.video);
            var title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            _replay = view.FindViewById<Button>(Resource.Id.replay);
            _loadingMessage = view.FindViewById<TextView>(Resource.Id.loadingLabel);
            _wasThisHelpfulText = view.FindViewById<TextView>(Resource.Id.wasItHelpfulText);
            _wasThisHelpfulYes = view.FindViewById<ImageView>(Resource.Id.wasItHelpful_Yes);
            _wasThisHelpfulNo = view.FindViewById<ImageView>(Resource.Id.wasItHelpful_No);

            // Invisible rather than Gone, so the prompt keeps its space in the layout until
            // playback is detected.
            ToggleWasThisHelpfulVisiblity(false);
            title.Text = _title;

            _wasThisHelpfulYes.Click += async (o, e) =>
            {
                 _appAnalytics.TrackEvent("MenuVideoWasThisHelpfulYes");
                await CaptureWasHelpfulFeedback(true).ConfigureAwait(false);
            };
            _wasThisHelpfulNo.Click += async (o, e) =>
            {
                _appAnalytics.TrackEvent("MenuVideoWasThisHelpfulNo");
                await CaptureWasHelpfulFeedback(false).ConfigureAwait(false);
            };

            _loadingMessage.Visibility = ViewStates.Visible;
            // On a slow connection no source is set and the timer never starts; only the message
            // is shown.
            if (Connectivity.IsConnectedFast(_activity))
            {
                _loadingMessage.Text = $"Loading in {Math.Round(_counter)} secs..";
                _video.SetVideoURI(Android.Net.Uri.Parse(_videoPath));
                _video.SetOnPreparedListener(this);
                // Places the video's surface above the window so it is not hidden behind the
                // dialog's own drawing.
                _video.SetZOrderOnTop(true);

                // Replay seeks to the start and plays again; it is only wired up when a video was
                // loaded.
                _replay.Click += (o, e) => {
                    _appAnalytics.TrackEvent("VideoReplay");
                    _video.SeekTo(0);
                    _video.Start();
                };
                _videoRequestStartTime = DateTime.Now;
                this._timer.Start();
            }
            else
            {
                _appAnalytics.TrackEvent("No_Video_Internet_Speed_Slow");
                _video.Visibility = ViewStates.Gone;
                _loadingMessage.Text = $"Sorry! Video will not start. Internet speed seems to be little slow. 3G/4G connectivity is required.";            }

            return view;
        }

        public override void OnDestroyView()
        {
            _timer.Stop();
            base.OnDestroyView();
        }

        public void OnPrepared(MediaPlayer mp)
        {
            _video.Start();
        }

        /// <summary>
        /// Called on a timer thread, so only the position read and the timer stop happen here;
        /// everything touching views is posted to the UI thread.
        /// </summary>
        private void CheckVideoStartedPlaying(object sender, ElapsedEventArgs e)
        {
            // Any position past zero counts as started, and stopping the timer ends both the
            // countdown and further checks.
            if (_video.CurrentPosition > 0)
            {
                Activity?.RunOnUiThread(VideoPostVisiblitySetup);
                _timer.Stop();
                return;
            }

            // Trace: the counter starts at 5 and falls 0.2 per tick, so it passes below zero after
            // roughly five seconds. That tick resets it to 5 and increments retryNumber instead of
            // subtracting. The first reset switches to the "Trying harder" text, and the second
            // stops the timer with a give-up message, about ten seconds in all.
            Activity?.RunOnUiThread(
                () => {
                    if (_counter < 0)
                    {
                        _counter = 5;
                        retryNumber ++;
                    }
                    else
                    {
                        _counter = _counter - timerIntervalMS/1000.0;
                    }

                    if (retryNumber > 1)
                    {
                        _appAnalytics.TrackEvent("No_Video_After_Retry");
                        _loadingMessage.Text = $"Oops! We tried hard but internet is little slow. Try later.";
                        _timer.Stop();
                    }
                    else if (retryNumber == 1)
                    {
                        // Math.Round shows whole seconds, so a counter of 4.6 displays as 5.
                        _loadingMessage.Text = $"Trying harder! {Math.Round(_counter)} secs..";
                    }
                    else
                    {
                        _loadingMessage.Text = $"Loading in {Math.Round(_counter)} secs..";
                    }
                });
        }

        private void ToggleWasThisHelpfulVisiblity(bool state)
        {
            this._wasThisHelpfulNo.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
            this._wasThisHelpfulYes.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
            this._wasThisHelpfulText.Visibility = state ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// Runs on the UI thread. Load time is rounded up, so 2.3 seconds becomes 3 and falls in
        /// the second bucket.
        /// </summary>
        private void VideoPostVisiblitySetup()
        {
            _loadingMessage.Visibility = ViewStates.Invisible;
            _replay.Visibility = ViewStates.Visible;
            var loadingTime = (int) Math.Ceiling(DateTime.Now.Subtract(_videoRequestStartTime).TotalSeconds);
            TrackLoadingTimeEvent(loadingTime);
            ToggleWasThisHelpfulVisiblity(true);
        }

        /// <summary>
        /// Each bound is inclusive: 2 or less, 3 to 5, 6 to 8, and anything above 8.
        /// </summary>
        private void TrackLoadingTimeEvent(int loadingTime)
        {
            string eventName;
            if (loadingTime <= 2)
                eventName = "Video_LoadingTime_Less_Than_2_Sec";
            else if (loadingTime <= 5)
                eventName = "Video_LoadingTime_2_To_5_Sec";
            else if (loadingTime <= 8)
                eventName = "Video_LoadingTime_6_To_8_Sec";
            else
                eventName = "Video_LoadingTime_More_Than_8_Sec";
            
            _appAnalytics.TrackEvent(eventName);
        }


        /// <summary>
        /// Builds a record of the user, the selected restaurant, and a Meta dictionary holding the
        /// video item and the answer. The view changes happen before the await, on the UI thread,
        /// so the thanks text appears at once. A failed send is only reported to analytics; the
        /// user is not told.
        /// </summary>
        private async System.Threading.Tasks.Task CaptureWasHelpfulFeedback(bool state)
        {
            var feedback = new WasItHelpfulFeedback
            {
                UserId = _userId,
                UserName = _userName,
                RestaurantName = DataHolder.GetInstance.SelectedRestaurantName,
                RestaurantId = DataHolder.GetInstance.GetSelectedRestauratId(_activity),
                Meta = new Dictionary<string, dynamic>()
            };
            feedback.Meta.Add("For", "Video");
            feedback.Meta.Add("ItemId", _itemId);
            feedback.Meta.Add("WasHelpful", state);
            feedback.Meta.Add("ItemName",_itemName);

            // Hiding both icons means only one answer can be given; the text view is then shown
            // again to carry the thanks message.
            ToggleWasThisHelpfulVisiblity(false);
            _wasThisHelpfulText.Visibility = ViewStates.Visible;
            _wasThisHelpfulText.Text = "Thanks for your feedback";

            var svc = new UserServices(_httpClient,_appAnalytics);
            if (!await svc.CaptureWasItHelpfulFeedback(feedback).ConfigureAwait(true))
            {
                _appAnalytics.TrackException(new Exception("CaptureWasItHelpfulFeedback Video Error"), _activity.Title, "VideoCaptureWasHelpfulFeedback");
            }
        }
    }
}
