// Stands in for Android.Widget.ProgressBar and RatingBar: a RatingBar keeps its rating and raises RatingBarChange
// when the device rates it.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }
    }

    public class RatingBar : ProgressBar
    {
        public RatingBar(Context context) : base(context)
        {
        }

        public float Rating { get; set; }

        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;

        // The device's "rate ID N".
        public void Rate(float rating)
        {
            Rating = rating;
            RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(rating));
        }

        public class RatingBarChangeEventArgs : EventArgs
        {
            public RatingBarChangeEventArgs(float rating)
            {
                Rating = rating;
            }

            public float Rating { get; }
        }
    }
}
