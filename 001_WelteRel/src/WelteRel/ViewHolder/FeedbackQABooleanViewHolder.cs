/*
 * Caches the question text and yes/no radio buttons of one feedback row, found once by resource id
 * when the row view is created, so an adapter can rebind them without searching again.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using Java.Lang;

namespace WelteRel.ViewHolder
{
    public class FeedbackQABooleanViewHolder : RecyclerView.ViewHolder
    {
        public TextView QA { get; private set; }
        public RadioButton Yes { get; private set; }
        public RadioButton No { get; private set; }

        public FeedbackQABooleanViewHolder(View view) : base(view)
        {
            QA = view.FindViewById<TextView>(Resource.Id.question);
            Yes = view.FindViewById<RadioButton>(Resource.Id.btnRadioYes);
            No = view.FindViewById<RadioButton>(Resource.Id.btnRadioNo);
        }
    }
}
