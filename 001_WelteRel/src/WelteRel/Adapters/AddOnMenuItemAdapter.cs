/*
 * Binds a flat list of add-on entries to a ListView, where each entry is either a rule header row
 * or a checkable add-on row, and enforces each rule's maximum number of selections. The
 * constructor counts the entries already marked selected for each rule id into
 * _totalAddOnSelected. After that, checkbox clicks update that count and the entry's Selected flag
 * together, so the two must stay in step. Rows are built once and recycled through a holder kept
 * in the row's Tag. Each checkbox carries its current position as a tag, so one click handler
 * serves whichever entry the row is showing.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelteRel.Utility;
using WelteRel.ViewHolder;
using Java.Lang;
using IxvoMex.Model;
using IxvoMex.Utility;
using System.Collections.Generic;

namespace WelteRel.Adapters
{
    public class AddOnMenuItemAdapter : BaseAdapter
    {
        private const string LOGGINGTAG = "QuadaTra-AddOnMenuItemAdapter";
        /// <summary>
        /// Selected count per rule id, shared by all add-on rows of that rule; after construction
        /// only the click handler changes it.
        /// </summary>
        private readonly Dictionary<string, int> _totalAddOnSelected;
        private readonly List<AddOnListItemViewModal> _addOnList;
        private readonly Activity _activity;


        /// <summary>
        /// The list is kept by reference, so toggles write their Selected flag straight into the
        /// caller's entries. Example: three entries under rule "r1" with two of them selected start
        /// the count for "r1" at 2.
        /// </summary>
        public AddOnMenuItemAdapter(List<AddOnListItemViewModal> addOnList, Activity activity)
        {
            _addOnList = addOnList;
            _activity = activity;
            _totalAddOnSelected = new Dictionary<string, int>();
            foreach (MenuItemAddOn addOn in _addOnList)
            {
                // Seeding with 0 first means a rule whose entries are all unselected still gets a
                // key.
                if (!_totalAddOnSelected.ContainsKey(addOn.Rule.Id))
                {
                    _totalAddOnSelected.Add(addOn.Rule.Id, 0);
                }
                _totalAddOnSelected[addOn.Rule.Id] = addOn.Selected ? (_totalAddOnSelected[addOn.Rule.Id] + 1) : _totalAddOnSelected[addOn.Rule.Id];
            }
        }

        public override int Count => _addOnList.Count;
        /// <summary>
        /// ListView requires each Type to lie between 0 and ViewTypeCount - 1, and it only hands
        /// back a convertView that was inflated for the same type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return _addOnList[position].Type;
        }

        /// <summary>
        /// Returns the position itself rather than the entry.
        /// </summary>
        public override Object GetItem(int position)
        {
            return position;
        }
        public override int ViewTypeCount
        {
            get { return 2; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            ViewHolderAddOnList viewHolder = null;
            int type = GetItemViewType(position);
            if (row == null)//no view to re-use, create new
            {
                if (type == AddOnItemAdapterType.GroupTitle)
                    row = _activity.LayoutInflater.Inflate(Resource.Layout.ModifierItem, parent, false);
                else
                    row = _activity.LayoutInflater.Inflate(Resource.Layout.ModifierHeader, parent, false);
                // Only add-on rows get a price, a checkbox and the click handler; header rows keep
                // just the name view.
                if (type == AddOnItemAdapterType.Item)
                {
                    TextView name = row.FindViewById<TextView>(Resource.Id.name);
                    TextView price = row.FindViewById<TextView>(Resource.Id.price);
                    CheckBox checkBox = row.FindViewById<CheckBox>(Resource.Id.select);
                    viewHolder = new ViewHolderAddOnList
                    {
                        Name = name,
                        Price = price,
                        Select = checkBox
                    };
                    // The handler is attached once per inflated row, so it must read the position
                    // from the checkbox tag set during binding, not from the position of the call
                    // that created the row. Example: a rule has max 2 and 2 already selected;
                    // checking a third raises the count to 3, which exceeds max, so a toast shows,
                    // the count drops back to 2 and the box is unchecked.
                    viewHolder.Select.Click += (o, e) =>
                    {
                        position = (int)((CheckBox)o).GetTag(Resource.Id.select);
                        int min = _addOnList[position].Rule.Min;
                        int max = _addOnList[position].Rule.Max;
                        // A rule id with no entry in the dictionary is treated as zero selections.
                        int selectedCount = _totalAddOnSelected.ContainsKey(_addOnList[position].Rule.Id) ? _totalAddOnSelected[_addOnList[position].Rule.Id] : 0;
                        if (viewHolder.Select.Checked)
                            selectedCount++;
                        else
                            selectedCount--;
                        if (selectedCount > max)//if more than define max selection resect and add back  
                        {
                            Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.MessageMoreThanMax), ToastLength.Short).Show();
                            selectedCount--;
                            viewHolder.Select.Checked = false;
                        }

                        // The stored count and the entry's Selected flag are written after the max
                        // check, so a rejected check leaves both as they were.
                        if (!_totalAddOnSelected.ContainsKey(_addOnList[position].Rule.Id))
                        {
                            _totalAddOnSelected.Add(_addOnList[position].Rule.Id, 0);
                        }
                        _totalAddOnSelected[_addOnList[position].Rule.Id] = selectedCount;
                        _addOnList[position].Selected = viewHolder.Select.Checked;
                        Android.Util.Log.Debug(LOGGINGTAG, $"Added item of the cost {_addOnList[position].AddOnItem.Price} and name is {_addOnList[position].AddOnItem.Name}");
                    };
                }
                else
                {
                    TextView name = row.FindViewById<TextView>(Resource.Id.name);
                    viewHolder = new ViewHolderAddOnList
                    {
                        Name = name
                    };

                }

            }
            else
            {
                viewHolder = (ViewHolderAddOnList)row.Tag;
            }

            if (type == AddOnItemAdapterType.Item)
            {

                // The tag is set on every bind, so a recycled checkbox reports the position it now
                // shows.
                if (viewHolder.Select != null)
                {
                    viewHolder.Select.SetTag(Resource.Id.select, position);
                }
                viewHolder.Name.Text = _addOnList[position].AddOnItem.Name;
                viewHolder.Price.TextFormatted = AndroidBasedMethods.FromHtml(UtilityMethods.GetStandOutTextHtml(UtilityMethods.GetFormattedAmount(_addOnList[position].AddOnItem.Price)));
                // Checked is restored from the model on each bind; setting it in code does not
                // raise Click, so the counts are not touched.
                viewHolder.Select.Checked = _addOnList[position].Selected;
            }
            else
            {
                // Header rows look up their views on every bind instead of going through the
                // holder, and show the rule's name followed by its rule text.
                TextView name = row.FindViewById<TextView>(Resource.Id.name);
                TextView moremodifier = row.FindViewById<TextView>(Resource.Id.moremodifiers);
                name.Text = _addOnList[position].Rule.AppDisplayName;
                name.Gravity = GravityFlags.Left;
                name.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
                // To adjust the UI sooner a rule adherence text is added to display
                moremodifier.Visibility = ViewStates.Visible;
                moremodifier.Text = _addOnList[position].Rule.UserAppRuleDisplay;
                moremodifier.Gravity = GravityFlags.Left;
                moremodifier.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
                name.SetTypeface(null, TypefaceStyle.Normal);
            }
            // Storing the holder again keeps the Tag in place for both new and recycled rows.
            row.Tag = viewHolder;
            return row;
        }

    }
}
