namespace IxvoMex.Model
{
    /// <summary>
    /// Add On and its associated item
    /// For UI binding 
    /// </summary>
   public class MenuItemAddOn
    {
        //AddOns that can be added to this item
        public AddOnItem AddOnItem { get; set; }

        //Mapping of item and addon 
        public AddOnRuleGroup Rule { get; set; }

        /// <summary>
        /// Selected defaults to false. AddOnListItemViewModal inherits this flag.
        /// </summary>
        public bool Selected { get; set; }
    }
}
