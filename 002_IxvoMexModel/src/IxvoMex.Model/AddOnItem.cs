/*
 * Plain data holder for one add-on that can go on a menu item, with its price, availability,
 * category and currency.
 */
namespace IxvoMex.Model
{
    public class AddOnItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public double Price { get; set; }
        public string SubCategory { get; set; }
        public Category Category { get; set; }
        public bool Available { get; set; }

        public string Currency { get; set; }

        public AddOnItem()
        {
            // Currency starts as INR unless it is set afterward.
            Currency = "INR"; 
        }
    }
}
