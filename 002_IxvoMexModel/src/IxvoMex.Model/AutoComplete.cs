/*
 * Autocomplete entry pairing a display Value with searchable menu item data.
 */
namespace IxvoMex.Model
{
   public class AutoCompleteItem
    {
        public string Value { get; set; }
        public AutocompleteData Data { get; set; }
    }

    /// <summary>
    /// Searchable snapshot of a menu item: keywords, category name, unit price, serving size,
    /// add-on and non-veg flags, and sales count.
    /// </summary>
    public class AutocompleteData
    {
        public string Id { get; set; }
        public string SearchKeyWords { get; set; }
        public string Category { get; set; }
        public double UnitPrice { get; set; }
        public int ServingSize { get; set; }
        public bool HaveAddons { get; set; }
        public bool IsNonVeg { get; set; }
        public int NumberOfTimeSold { get; set; }
    }
}
