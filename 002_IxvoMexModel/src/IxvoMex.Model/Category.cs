/*
 * Menu category record with counts and flags. Two categories are equal when their Names match, and
 * the hash follows Name, so Name must be set before a category is used as a key.
 */
namespace IxvoMex.Model
{
    public class Category
    {
        public int OrderId { get; set; }
        public string Name { get; set; }

        public int AssociatedMenuItemsCount { get; set; }

        public string Description { get; set; }

        public string KindOf { get; set; }

        public int AvailableMenuItemsCount { get; set; }

        public bool HasDeals { get; set; }

        public bool IsNonVegOnly { get; set; }

        public int TotalNonVegItemCount { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor so KindOf is set to empty before OrderId and
        /// Name.
        /// </summary>
        public Category(int id, string name):this()
        {
            OrderId = id;
            Name = name;
        }
        public Category()
        {
            KindOf = string.Empty; 
        }

        public override bool Equals(object obj)
        {
            return obj is Category && ((Category)obj).Name == Name;
        }

        public override int GetHashCode()
        {
            // A null Name throws here.
            return Name.GetHashCode(); 
        }
    }
}
