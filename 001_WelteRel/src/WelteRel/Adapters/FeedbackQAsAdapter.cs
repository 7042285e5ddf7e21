/*
 * Shows a list of feedback questions, one row per question, and writes each answer the user gives
 * straight back into the shared answer sheet. GetItemViewType returns the question's type as an
 * int. OnCreateViewHolder switches on that int to inflate the matching row layout and attaches the
 * input handlers once per holder. OnBindViewHolder refills a recycled row from its question and
 * the stored answer. The handlers go through AddAnswer, which turns the row's current position
 * into a question id, so the answer sheet is what both binding and input read and write.
 * Multi-choice rows also keep a per-position list of picked options: binding seeds it, clicks
 * update it, and it is then joined into one stored string.
 */
using AndroidX.RecyclerView.Widget;
using WelteRel.ViewHolder;
using IxvoMex.Model;
using static IxvoMex.Model.Enums;
using IxvoMex.Model.Interfaces;
using IxvoMex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace WelteRel.Adapters
{
    class FeedbackQAsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Questions in display order; a row position is used directly as an index into this list
        /// in binding, view type lookup, the rating handler and AddAnswer.
        /// </summary>
        private readonly List<FeedbackQA> _questions;

        /// <summary>
        /// Meta key whose value holds the rating-to-label table parsed in SetRatingTextView.
        /// </summary>
        private const string RATINGTOTEXTMAPPING_KEY = "RatingToTextMapping";

        /// <summary>
        /// Shared answer store keyed by question id. Binding reads it with GetAnswer and every
        /// input handler writes to it through AddAnswer, so answers outlive row recycling.
        /// </summary>
        private readonly IFeedbackAnswerSheet _answers;

        /// <summary>
        /// Picked options of multi-choice rows, keyed by adapter position rather than question id.
        /// Each list is seeded from the stored answer on bind and changed by the option click
        /// handlers, then joined with '|' into the stored answer.
        /// </summary>
        private readonly Dictionary<int, List<string>> _multiChoiceOptionsSelected;

        /// <summary>
        /// Used only to resolve color resources for the rating label.
        /// </summary>
        private readonly Context _context;
        public FeedbackQAsAdapter(Context context, List<FeedbackQA> questions, IFeedbackAnswerSheet answer)
        {
            _questions = questions;
            _answers = answer;
            _context = context;

            _multiChoiceOptionsSelected = new Dictionary<int, List<string>>();
        }

        public override int ItemCount => _questions.Count;

        /// <summary>
        /// Every branch first resets the row's controls and then applies the stored answer, because
        /// a recycled holder still shows the state of the question it held before. The answer's
        /// runtime type depends on the question type: bool, string, or a float or double rating.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            FeedbackQA qaDetail = _questions[position];
            string question = qaDetail.Question;
            string questionId = qaDetail.Id;
            // Null when the question has not been answered yet; each branch below treats null as
            // an empty control.
            object answer = _answers.GetAnswer(questionId);

            if (holder is FeedbackQABooleanViewHolder)
            {
                FeedbackQABooleanViewHolder holderCasted = holder as FeedbackQABooleanViewHolder;
                holderCasted.QA.Text = question;
                // Clear both buttons first so an unanswered question does not inherit a checked
                // state from the row's previous use.
                holderCasted.Yes.Checked = holderCasted.No.Checked = false;
                if (answer != null)
                {
                    bool val = (bool)answer;
                    if (val)
                    {
                        holderCasted.Yes.Checked = true;
                    }
                    else
                    {
                        holderCasted.No.Checked = true;
                    }
                }
            }
            if (holder is FeedbackQAFreeTextViewHolder)
            {
                FeedbackQAFreeTextViewHolder holderCasted = holder as FeedbackQAFreeTextViewHolder;
                holderCasted.QA.Text = question;
                if (answer != null)
                {
                    string val = (string)answer;
                    holderCasted.Answer.Text = val;
                }
                else if (holderCasted.Answer.Text.Length > 0)
                {
                    // Clear leftover text from the row's previous question only when there is
                    // some, which skips a needless text change on a field that is already empty.
                    holderCasted.Answer.Text = string.Empty;
                }
            }
            if (holder is FeedbackQARatingViewHolder)
            {
                FeedbackQARatingViewHolder holderCasted = holder as FeedbackQARatingViewHolder;
                holderCasted.QA.Text = question;
                if (answer != null)
                {
                    // The stored rating may be a boxed double or a boxed float, and C# unboxing
                    // needs the exact type, so a double is unboxed as double and then narrowed;
                    // for example, a stored 4.0 double becomes 4f.
                    if (answer is System.Double)
                    {
                        holderCasted.Rating.Rating = (float)((double)answer);
                    }
                    else
                    {
                        holderCasted.Rating.Rating = (float)answer;
                    }
                    // The label is built from the value the bar actually shows after the
                    // conversion to float.
                    SetRatingTextView(qaDetail, holderCasted.SelectedRating, holderCasted.Rating.Rating);
                }
                else
                {
                    // Resetting the bar to 0 is not stored as an answer, because the
                    // RatingBarChange handler ignores a rating of 0.
                    holderCasted.Rating.Rating = 0;
                    holderCasted.SelectedRating.Visibility = ViewStates.Gone;
                }
            }
            if (holder is FeedbackQAMultiChoiceViewHolder)
            {
                FeedbackQAMultiChoiceViewHolder holderCasted = holder as FeedbackQAMultiChoiceViewHolder;
                holderCasted.QA.Text = question;

                // The 'choices' meta entry is a '|'-separated list, so 'A|B|C' gives three
                // options. This row has four option controls, so a fifth or later choice is not
                // shown.
                string optionsValue = qaDetail.Meta[@"choices"] as string;
                string[] options = optionsValue.Split('|');
                // Hide and uncheck all options, then show only as many as there are choices.
                holderCasted.Option1.Visibility = holderCasted.Option2.Visibility = holderCasted.Option3.Visibility = holderCasted.Option4.Visibility = ViewStates.Gone;
                holderCasted.Option1.Checked = holderCasted.Option2.Checked = holderCasted.Option3.Checked = holderCasted.Option4.Checked = false;
                if (options != null)
                {
                    for(int i = 0; i < options.Length; i++)
                    {
                        if (i == 0)
                        {
                            holderCasted.Option1.Visibility = ViewStates.Visible;
                            holderCasted.Option1.Text = options[i];
                        }
                        else if (i == 1)
                        {
                            holderCasted.Option2.Visibility = ViewStates.Visible;
                            holderCasted.Option2.Text = options[i];
                        }
                        else if (i == 2)
                        {
                            holderCasted.Option3.Visibility = ViewStates.Visible;
                            holderCasted.Option3.Text = options[i];
                        }
                        else if (i == 3)
                        {
                            holderCasted.Option4.Visibility = ViewStates.Visible;
                            holderCasted.Option4.Text = options[i];
                        }
                    }

                    if (answer != null)
                    {
                        string selectedOptions = (string)answer;
                        // The stored answer uses the same '|' separator as the choices. Each
                        // picked value is added once to this position's selection list and checks
                        // every option whose text matches it, ignoring case; for example, answer
                        // 'a|C' with choices 'A|B|C' checks Option1 and Option3.
                        foreach (string selOpn in selectedOptions.Split('|'))
                        {
                            // Seeding here means the click handlers add to or remove from a list
                            // that matches what binding showed, not an empty one.
                            if (!_multiChoiceOptionsSelected.ContainsKey(holderCasted.AdapterPosition))
                            {
                                _multiChoiceOptionsSelected.Add(holderCasted.AdapterPosition, new List<string>());
                            }

                            if (!_multiChoiceOptionsSelected[holderCasted.AdapterPosition].Contains(selOpn))
                            {
                                _multiChoiceOptionsSelected[holderCasted.AdapterPosition].Add(selOpn);
                            }

                            if (string.Compare(holderCasted.Option1.Text, selOpn, true) == 0)
                            {
                                holderCasted.Option1.Checked = true;
                            }
                            if (string.Compare(holderCasted.Option2.Text, selOpn, true) == 0)
                            {
                                holderCasted.Option2.Checked = true;
                            }
                            if (string.Compare(holderCasted.Option3.Text, selOpn, true) == 0)
                            {
                                holderCasted.Option3.Checked = true;
                            }
                            if (string.Compare(holderCasted.Option4.Text, selOpn, true) == 0)
                            {
                                holderCasted.Option4.Checked = true;
                            }
                        }
                    }
                }
            }
            if (holder is FeedbackQASingleChoiceViewHolder)
            {
                FeedbackQASingleChoiceViewHolder holderCasted = holder as FeedbackQASingleChoiceViewHolder;
                holderCasted.QA.Text = question;

                // Same '|'-separated choices format as the multi-choice branch, but this row has
                // five controls, so up to five choices are shown.
                string optionsValue = qaDetail.Meta[@"choices"] as string;
                string[] options = optionsValue.Split('|');
                holderCasted.Option1.Visibility = holderCasted.Option2.Visibility = holderCasted.Option3.Visibility = holderCasted.Option4.Visibility = holderCasted.Option5.Visibility = ViewStates.Gone;
                holderCasted.Option1.Checked = holderCasted.Option2.Checked = holderCasted.Option3.Checked = holderCasted.Option4.Checked = holderCasted.Option5.Checked = false;
                if (options != null)
                {
                    for (int i = 0; i < options.Length; i++)
                    {
                        if (i == 0)
                        {
                            holderCasted.Option1.Visibility = ViewStates.Visible;
                            holderCasted.Option1.Text = options[i];
                        }
                        else if (i == 1)
                        {
                            holderCasted.Option2.Visibility = ViewStates.Visible;
                            holderCasted.Option2.Text = options[i];
                        }
                        else if (i == 2)
                        {
                            holderCasted.Option3.Visibility = ViewStates.Visible;
                            holderCasted.Option3.Text = options[i];
                        }
                        else if (i == 3)
                        {
                            holderCasted.Option4.Visibility = ViewStates.Visible;
                            holderCasted.Option4.Text = options[i];
                        }
                        else if (i == 4)
                        {
                            holderCasted.Option5.Visibility = ViewStates.Visible;
                            holderCasted.Option5.Text = options[i];
                        }
                    }
                    // The answer is a single string. Any option whose text equals it, ignoring
                    // case, is checked; with no match nothing is checked.
                    if(answer != null)
                    {
                        string selectedOption = (string)answer;
                        if (string.Compare(holderCasted.Option1.Text, selectedOption, true) == 0)
                        {
                            holderCasted.Option1.Checked = true;
                        }
                        if (string.Compare(holderCasted.Option2.Text, selectedOption, true) == 0)
                        {
                            holderCasted.Option2.Checked = true;
                        }
                        if (string.Compare(holderCasted.Option3.Text, selectedOption, true) == 0)
                        {
                            holderCasted.Option3.Checked = true;
                        }
                        if (string.Compare(holderCasted.Option4.Text, selectedOption, true) == 0)
                        {
                            holderCasted.Option4.Checked = true;
                        }
                        if (string.Compare(holderCasted.Option5.Text, selectedOption, true) == 0)
                        {
                            holderCasted.Option5.Checked = true;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The question type's enum value doubles as the RecyclerView view type, which
        /// OnCreateViewHolder casts back to pick the layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (int)_questions[position].Type;
        }

        /// <summary>
        /// Handlers are attached once per created holder and read holder.AdapterPosition when the
        /// event fires, so a recycled holder writes to the question it is showing at that moment.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            LayoutInflater inflater = LayoutInflater.From(parent.Context);

            switch ((FeedbackFormQAType)viewType)
            {
                case FeedbackFormQAType.BOOLEAN:
                    FeedbackQABooleanViewHolder holder = new FeedbackQABooleanViewHolder(inflater.Inflate(Resource.Layout.FeedbackQABooleanViewHolder, parent, false));
                    // Yes stores true and No stores false for the question at the row's current
                    // position.
                    holder.Yes.Click += (o, e) =>
                    {
                        AddAnswer(holder.AdapterPosition, true);
                    };
                    holder.No.Click += (o, e) =>
                    {
                        AddAnswer(holder.AdapterPosition, false);
                    };
                    return holder;
                case FeedbackFormQAType.FREETEXT:
                    FeedbackQAFreeTextViewHolder holder1 = new FeedbackQAFreeTextViewHolder(inflater.Inflate(Resource.Layout.FeedbackQAFreeTextViewHolder, parent, false));
                    // Every text edit stores the whole current text, so the answer sheet holds the
                    // field's latest contents.
                    holder1.Answer.TextChanged += (o, e) =>
                    {
                        AddAnswer(holder1.AdapterPosition, holder1.Answer.Text);
                    };
                    return holder1;
                case FeedbackFormQAType.OVERALL_RATING:
                    FeedbackQARatingViewHolder holder2 = new FeedbackQARatingViewHolder(inflater.Inflate(Resource.Layout.FeedbackQARatingViewHolder, parent, false));
                    holder2.Rating.RatingBarChange += (o, e) =>
                    {
                        // A rating of 0 is not stored and leaves the label as it was. A positive
                        // rating is stored, the label is shown, and the text comes from
                        // SetRatingTextView; for example, 3 stars shows '3 Star' unless the
                        // question's mapping has an entry for 3.
                        if (e.Rating > 0)
                        {
                            AddAnswer(holder2.AdapterPosition, e.Rating);
                            holder2.SelectedRating.Visibility = ViewStates.Visible;

                            FeedbackQA feedbackQADetail = _questions[holder2.AdapterPosition];

                            SetRatingTextView(feedbackQADetail, holder2.SelectedRating, e.Rating);
                        }
                    };
                    return holder2;

                case FeedbackFormQAType.MULTI_CHOICE:
                    FeedbackQAMultiChoiceViewHolder holder3 = new FeedbackQAMultiChoiceViewHolder(inflater.Inflate(Resource.Layout.FeedbackQAMultiChoiceViewHolder, parent, false));
                    // Each option's click handler keeps this position's selection list in step
                    // with the option's checked state. It adds the option text when the option is
                    // checked and removes it when cleared, then stores the list joined with '|'.
                    // For example, checking B and then A stores 'B|A', and clearing B afterwards
                    // stores 'A'.
                    holder3.Option1.Click += (o, e) => {
                        // Create the list on the first click when binding did not seed one from a
                        // stored answer.
                        if (!_multiChoiceOptionsSelected.ContainsKey(holder3.AdapterPosition))
                        {
                            _multiChoiceOptionsSelected.Add(holder3.AdapterPosition, new List<string>());
                        }

                        if (holder3.Option1.Checked)
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Add(holder3.Option1.Text);
                        }
                        else {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Remove(holder3.Option1.Text);
                        }

                        // An empty selection is stored as an empty string, not null.
                        AddAnswer(holder3.AdapterPosition, string.Join("|", _multiChoiceOptionsSelected[holder3.AdapterPosition]));
                    };
                    holder3.Option4.Click += (o, e) => {
                        if (!_multiChoiceOptionsSelected.ContainsKey(holder3.AdapterPosition))
                        {
                            _multiChoiceOptionsSelected.Add(holder3.AdapterPosition, new List<string>());
                        }

                        if (holder3.Option4.Checked)
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Add(holder3.Option4.Text);
                        }
                        else
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Remove(holder3.Option4.Text);
                        }

                        AddAnswer(holder3.AdapterPosition, string.Join("|", _multiChoiceOptionsSelected[holder3.AdapterPosition]));
                    };
                    holder3.Option2.Click += (o, e) => {
                        if (!_multiChoiceOptionsSelected.ContainsKey(holder3.AdapterPosition))
                        {
                            _multiChoiceOptionsSelected.Add(holder3.AdapterPosition, new List<string>());
                        }

                        if (holder3.Option2.Checked)
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Add(holder3.Option2.Text);
                        }
                        else
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Remove(holder3.Option2.Text);
                        }

                        AddAnswer(holder3.AdapterPosition, string.Join("|", _multiChoiceOptionsSelected[holder3.AdapterPosition]));
                    };
                    holder3.Option3.Click += (o, e) => {
                        if (!_multiChoiceOptionsSelected.ContainsKey(holder3.AdapterPosition))
                        {
                            _multiChoiceOptionsSelected.Add(holder3.AdapterPosition, new List<string>());
                        }

                        if (holder3.Option3.Checked)
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Add(holder3.Option3.Text);
                        }
                        else
                        {
                            _multiChoiceOptionsSelected[holder3.AdapterPosition].Remove(holder3.Option3.Text);
                        }

                        AddAnswer(holder3.AdapterPosition, string.Join("|", _multiChoiceOptionsSelected[holder3.AdapterPosition]));
                    };
                    return holder3;
                case FeedbackFormQAType.SINGLE_CHOICE:
                    FeedbackQASingleChoiceViewHolder holder4 = new FeedbackQASingleChoiceViewHolder(inflater.Inflate(Resource.Layout.FeedbackQASingleChoiceViewHolder, parent, false));
                    // Each option stores its own text only when the click leaves it checked; a
                    // click that leaves it unchecked stores nothing, so the earlier answer stays.
                    holder4.Option1.Click += (o, e) =>
                    {
                        if (holder4.Option1.Checked)
                        {
                            AddAnswer(holder4.AdapterPosition, holder4.Option1.Text);
                        }
                    };
                    holder4.Option2.Click += (o, e) =>
                    {
                        if (holder4.Option2.Checked)
                        {
                            AddAnswer(holder4.AdapterPosition, holder4.Option2.Text);
                        }
                    };
                    holder4.Option3.Click += (o, e) =>
                    {
                        if (holder4.Option3.Checked)
                        {
                            AddAnswer(holder4.AdapterPosition, holder4.Option3.Text);
                        }
                    };
                    holder4.Option4.Click += (o, e) =>
                    {
                        if (holder4.Option4.Checked)
                        {
                            AddAnswer(holder4.AdapterPosition, holder4.Option4.Text);
                        }
                    };
                    holder4.Option5.Click += (o, e) =>
                    {
                        if (holder4.Option5.Checked)
                        {
                            AddAnswer(holder4.AdapterPosition, holder4.Option5.Text);
                        }
                    };
                    return holder4;
                default:
                    return null;
            }

        }

        /// <summary>
        /// Turns a row position into its question id and passes the answer to the sheet; the
        /// position must be a valid index into _questions.
        /// </summary>
        private void AddAnswer(int adapterPosition, object answer)
        {
            string questionId = _questions[adapterPosition].Id;
            _answers.AddAnswer(questionId, answer);
        }

        /// <summary>
        /// Shows the rating as '&lt;rating&gt; Star' in the default color. If the question's meta
        /// holds a rating-to-text table with an entry for the rating's whole part, that entry's
        /// text replaces it in a green or accent color.
        /// </summary>
        private void SetRatingTextView(FeedbackQA feedbackQADetail, TextView view, float selectedRating)
        {
            view.Text = $"{selectedRating} Star";
            view.SetTextColor(ContextCompat.GetColorStateList(this._context, Resource.Color.quadatra_color));
            
            // The table is a comma-separated list of 'rating|text|flag' entries; for example,
            // '1|Poor|false,5|Great|true' maps 1 to ('Poor', false) and 5 to ('Great', true). A
            // malformed entry or a repeated rating makes this parse throw.
            if (feedbackQADetail.Meta != null && feedbackQADetail.Meta.ContainsKey(RATINGTOTEXTMAPPING_KEY))
            {
                Dictionary<int, KeyValuePair<string, bool>> ratingTextMapping = ((string)feedbackQADetail.Meta[RATINGTOTEXTMAPPING_KEY]).Split(',').ToDictionary(x => int.Parse(x.Split('|')[0]), x => new KeyValuePair<string, bool>(x.Split('|')[1], bool.Parse(x.Split('|')[2])));
                
                // The rating is truncated to an int for the lookup, so 4.5 looks up 4; with no
                // entry, the default '<rating> Star' text and color stay.
                if (!ratingTextMapping.ContainsKey(((int)selectedRating)))
                {
                    return;
                }

                KeyValuePair<string, bool> selectedItem = ratingTextMapping[((int)selectedRating)];
                view.Text = selectedItem.Key;
                // The flag picks the color: true gives green and false gives the accent color.
                if (selectedItem.Value)
                {
                    view.SetTextColor(ContextCompat.GetColorStateList(this._context, Resource.Color.Fssi_Green));
                }
                else
                {
                    view.SetTextColor(ContextCompat.GetColorStateList(this._context, Resource.Color.FssiAccentColor));
                }
            }
        }
    }
}
