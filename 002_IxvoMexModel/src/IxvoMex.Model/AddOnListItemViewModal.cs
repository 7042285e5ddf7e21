/*
 * Extends MenuItemAddOn with a numeric Type and a Title, adding no behavior.
 */
using System;

namespace IxvoMex.Model
{
    public class AddOnListItemViewModal : MenuItemAddOn
    {
        public int Type { get; set; }
        public string Title { get; set; }
    }
}
