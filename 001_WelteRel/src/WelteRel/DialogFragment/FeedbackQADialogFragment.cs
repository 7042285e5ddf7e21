/*
 * Shows a bottom-sheet dialog in one of two modes: a list of feedback questions the user answers
 * and submits, or a plain title and message with an Ok button. OnCreate inflates the layout, wires
 * the buttons and fills the views. OnCreateDialog then wraps that already-built view in a
 * BottomSheetDialog, so the view must exist before the dialog is requested. The question list goes
 * to FeedbackQAsAdapter, which gets the same answer sheet the submit handler reads later. When
 * that sheet holds answers, the close button sends it through RestaurantService or UserServices,
 * chosen by the sheet's runtime type, then shows a toast and dismisses.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using WelteRel.Adapters;
using WelteRel.Utility;
using Google.Android.Material.BottomSheet;
using IxvoMex.Model;
using IxvoMex.Model.Interfaces;
using IxvoMex.Service;
using System;
using System.Collections.Generic;

namespace WelteRel.DialogFragment
{
    public class FeedbackQADialogFragment : AppCompatDialogFragment
    {
        private readonly string _dialogTitle;
        private readonly string _message;
        private readonly bool _showRatingOption;
        private readonly string _qaSetTitle;
        private readonly string _toastMessage;
        private readonly Activity _context;
        private readonly List<FeedbackQA> _questions;
        /// <summary>
        /// Shared with FeedbackQAsAdapter, which fills it as the user answers; the submit handler
        /// reads the same instance.
        /// </summary>
        private readonly IFeedbackAnswerSheet _answerSheet;

        private TextView _messageView;
        private TextView _qaSetTitleView;
        private Button _btnMaybeLater;
        private Button _btnClose;
        private RecyclerView _sampleListView;
        private TextView _title;
        private View _view;
        private readonly IHttpClient _httpClient;
        private readonly int _userId;
        private readonly IAppAnalytics _appAnalytics;

        public FeedbackQADialogFragment(List<FeedbackQA> questions, IAppAnalytics appAnalytics, IHttpClient httpClient, int userId, string dialogTitle, string qaSetTitle, string message, Activity context, IFeedbackAnswerSheet answerSheet, bool showRatingOption,string toastMessage)
        {
            _questions = questions;
            _dialogTitle = dialogTitle;
            _message = message;
            _qaSetTitle = qaSetTitle;
            _context = context;
            _answerSheet = answerSheet;
            _showRatingOption = showRatingOption;
            _toastMessage = toastMessage;
            _appAnalytics = appAnalytics;
            _userId = userId;
            _httpClient = httpClient;
        }

        /// <summary>
        /// BindView must run first because BindEventHandlers and BindData use the view fields it
        /// assigns. The view is built here, not in OnCreateView, so that OnCreateDialog can hand it
        /// to the bottom sheet.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _view = BindView();
            BindEventHandlers();
            BindData();
        }

        /// <summary>
        /// Relies on _view from OnCreate, which the fragment lifecycle runs before OnCreateDialog.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var bottomSheetDialog = new BottomSheetDialog(_context);
            bottomSheetDialog.SetContentView(_view);
            return bottomSheetDialog;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
        }

        private void BindData()
        {
            // Question mode needs rating enabled and a non-empty list. With either missing, for
            // example _showRatingOption true but zero questions, the dialog falls back to a plain
            // message with an Ok button.
            if (_showRatingOption && _questions != null && _questions.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(_qaSetTitle))
                {
                    _qaSetTitleView.Text = _qaSetTitle;
                    _qaSetTitleView.Visibility = ViewStates.Visible;
                }
                _sampleListView.Visibility = ViewStates.Visible;
                var layoutManager = new LinearLayoutManager(_context);
                _sampleListView.SetLayoutManager(layoutManager);
                _sampleListView.SetAdapter(new FeedbackQAsAdapter(_context, _questions, _answerSheet));
                // This is the same label the finally block in the click handler restores after a
                // submission attempt.
                _btnClose.Text = "Submit";
                _btnMaybeLater.Visibility = ViewStates.Visible;
            }
            else
            {
                _btnMaybeLater.Visibility = ViewStates.Gone;
                _sampleListView.Visibility = ViewStates.Gone;
                _btnClose.Text = "Ok";
                _qaSetTitleView.Visibility = ViewStates.Gone;
            }
            _title.Text = _dialogTitle;
            // The message view's visibility is only changed when there is text, so a blank message
            // leaves the layout's default visibility in place.
            if (!string.IsNullOrWhiteSpace(_message))
            {
                _messageView.Text = _message;
                _messageView.Visibility = ViewStates.Visible;
            }
        }

        private void BindEventHandlers()
        {
            _btnClose.Click += async (s, o) =>
            {
                // Submission only happens in question mode with at least one captured answer.
                // Otherwise, for example in Ok mode or when nothing was answered, the button only
                // dismisses.
                if (_showRatingOption && _answerSheet != null && _answerSheet.GetFeedback().Count > 0)
                {
                    try
                    {
                        // Disabling the button blocks a second tap from sending the sheet twice
                        // while the request is pending.
                        _btnClose.Text = "Submitting...";
                        _btnClose.Enabled = false;
                        
                        // The two type checks are independent; a sheet of neither type sends no
                        // request but still reaches the success toast and Dismiss.
                        if (_answerSheet is RestaurantFeedbackAnswerSheet)
                        {
                            // ConfigureAwait(true) resumes on the UI thread, so the toast, Dismiss
                            // and button updates that follow run there.
                            await new RestaurantService(_httpClient, _appAnalytics,DataHolder.GetInstance.GetSelectedRestauratId(_context),_userId).SaveFeedback(_answerSheet as RestaurantFeedbackAnswerSheet).ConfigureAwait(true);
                        }
                        
                        if (_answerSheet is IxvoMexFeedbackAnswerSheet)
                        {
                                await new UserServices(_httpClient, _appAnalytics).SendQuadaTraAppFeedback(_answerSheet as IxvoMexFeedbackAnswerSheet).ConfigureAwait(true);
                        }
                        
                        Toast.MakeText(_context, _toastMessage, ToastLength.Short).Show();
                        this.Dismiss();
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(_context, "Feedback was not captured. Please try again.", ToastLength.Short).Show();
                        _appAnalytics.TrackException(ex, _context.Title, "btnClose");
                    }
                    finally
                    {
                        _btnClose.Text = "Submit";
                        _btnClose.Enabled = true;
                    }
                    return;
                }

                this.Dismiss();
            };
            // Closes without sending anything; only the click is logged.
            _btnMaybeLater.Click += (s, o) =>
            {
                this._appAnalytics.TrackClickEvent("MayBeLater", "FeedbackDialog");
                this.Dismiss();
            };

        }

        /// <summary>
        /// Inflated with no parent because the view is later set as the bottom sheet's content.
        /// This uses the fragment's Activity, so the fragment must already be attached.
        /// </summary>
        private View BindView()
        {
            var view = this.Activity.LayoutInflater.Inflate(Resource.Layout.item_rate_popup, null);
            _messageView = view.FindViewById<TextView>(Resource.Id.messageLabel);
            _qaSetTitleView = view.FindViewById<TextView>(Resource.Id.rateMenuQuestionLabel);
         
            _btnMaybeLater = view.FindViewById<Button>(Resource.Id.btn_txt_txt_cancel);
            _btnClose = view.FindViewById<Button>(Resource.Id.btn_txt_txt_ok);
            _sampleListView = view.FindViewById<RecyclerView>(Resource.Id.listview);
            _title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            return view;
        }
    }
}
