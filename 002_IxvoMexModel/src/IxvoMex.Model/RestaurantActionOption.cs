/*
 * Titled option with a description and an optional footer note.
 */
namespace IxvoMex.Model
{
    public class RestaurantActionOption
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string FooterNote { get; set; }
        public RestaurantActionOption(string title,string description) 
        {
            Title = title;
            Description = description;
        }

        /// <summary>
        /// Chains to the two-argument constructor and then adds the footer; the shorter constructor
        /// leaves FooterNote null.
        /// </summary>
        public RestaurantActionOption(string title, string description,string footerNote):this(title,description)
        {
            FooterNote = footerNote;
        }
    }
}
