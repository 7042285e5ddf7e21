/*
 * Caches the question label and answer input of one free-text feedback row, found by resource id
 * once per row view, for an adapter to fill and read.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using Java.Lang;

namespace WelteRel.ViewHolder
{
    public class FeedbackQAFreeTextViewHolder : RecyclerView.ViewHolder
    {
        public EditText Answer { get; private set; }
        public TextView QA { get; private set; }

        public FeedbackQAFreeTextViewHolder(View view) : base(view)
        {
            Answer = view.FindViewById<EditText>(Resource.Id.answer);
            QA = view.FindViewById<TextView>(Resource.Id.question);
        }
    }
}
