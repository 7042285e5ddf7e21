/*
 * Offer on a menu item with inline and snackbar texts, a price, a priority and a popup flag.
 */
namespace IxvoMex.Model
{
    public class ItemOffer
    {
        public string Id { get; set; }
        public string InlineDescription { get; set; }
        public string SnackbarMessage { get; set; }
        public double Price { get; set; }
        public int Priority { get; set; }
        public bool ShowPopup { get; set; }
    }
}
