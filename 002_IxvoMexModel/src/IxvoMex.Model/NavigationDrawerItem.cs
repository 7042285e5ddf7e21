/*
 * Navigation drawer entry pairing an icon id with display text in public fields.
 */
namespace IxvoMex.Model
{
   public class NavigationDrawerItem
    {
        public int iconId;
        public string displayText; 
        public NavigationDrawerItem(int iconId, string displayText)
        {
            this.displayText = displayText;
            this.iconId = iconId; 
        }

        /// <summary>
        /// Leaves both fields at their defaults: icon 0 and null text.
        /// </summary>
        public NavigationDrawerItem()
        {
        }
    }
}
