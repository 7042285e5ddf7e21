/*
 * Caches the question label and five option radio buttons of one single-choice feedback row, each
 * found by resource id once when the row view is created.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Square.Picasso;
using Java.Lang;
using Android.Graphics;

namespace WelteRel.ViewHolder
{
    public class FeedbackQASingleChoiceViewHolder : RecyclerView.ViewHolder
    {
        public TextView QA { get; private set; }
        public RadioButton Option1 { get; private set; }
        public RadioButton Option2 { get; private set; }
        public RadioButton Option3 { get; private set; }
        public RadioButton Option4 { get; private set; }
        public RadioButton Option5 { get; private set; }

        public FeedbackQASingleChoiceViewHolder(View view) : base(view)
        {
           
            QA = view.FindViewById<TextView>(Resource.Id.question);
            // Each option is looked up on its own, and an id missing from the inflated layout
            // leaves that property null, so code that binds fewer choices must allow for it.
            Option1 = view.FindViewById<RadioButton>(Resource.Id.btnRadioOption1);
            Option2 = view.FindViewById<RadioButton>(Resource.Id.btnRadioOption2);
            Option3 = view.FindViewById<RadioButton>(Resource.Id.btnRadioOption3);
            Option4 = view.FindViewById<RadioButton>(Resource.Id.btnRadioOption4);
            Option5 = view.FindViewById<RadioButton>(Resource.Id.btnRadioOption5);
     
          
        }
    }
}
