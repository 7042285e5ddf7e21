/*
 * RecyclerView row holder for a multiple-choice feedback question. It looks up the question text
 * and exactly four check boxes once, when the row is created, so binding reuses them instead of
 * searching the layout again.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace WelteRel.ViewHolder
{
    public class FeedbackQAMultiChoiceViewHolder : RecyclerView.ViewHolder
    {
        public TextView QA { get; private set; }
        public CheckBox Option1 { get; private set; }
        public CheckBox Option2 { get; private set; }
        public CheckBox Option3 { get; private set; }
        public CheckBox Option4 { get; private set; }

        /// <summary>
        /// FindViewById returns null for an id the layout lacks, so any property here may be null.
        /// </summary>
        public FeedbackQAMultiChoiceViewHolder(View view) : base(view)
        {
            QA = view.FindViewById<TextView>(Resource.Id.question);
            Option1 = view.FindViewById<CheckBox>(Resource.Id.btnCheckOption1);
            Option2 = view.FindViewById<CheckBox>(Resource.Id.btnCheckOption2);
            Option3 = view.FindViewById<CheckBox>(Resource.Id.btnCheckOption3);
            Option4 = view.FindViewById<CheckBox>(Resource.Id.btnCheckOption4);
        }
    }
}
