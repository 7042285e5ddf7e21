/*
 * Caches the question label, rating bar and selected-rating label of one feedback row, found by
 * resource id once per row view so an adapter can bind them each time the holder is reused.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using Java.Lang;

namespace WelteRel.ViewHolder
{
    public class FeedbackQARatingViewHolder : RecyclerView.ViewHolder
    {
        public TextView QA { get; private set; }
        public RatingBar Rating { get; private set; }
        public TextView SelectedRating { get; private set; }

        public FeedbackQARatingViewHolder(View view) : base(view)
        {
            QA = view.FindViewById<TextView>(Resource.Id.question);
            Rating = view.FindViewById<RatingBar>(Resource.Id.ratingbar);
            SelectedRating = view.FindViewById<TextView>(Resource.Id.ratingnumber);
        }
    }
}
