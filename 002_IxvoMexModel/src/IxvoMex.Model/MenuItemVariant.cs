/*
 * Variant of a menu item with its own name, price, availability, nutrition, rating totals, media
 * paths and filter tags, linked to the variant group it belongs to.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class MenuItemVariant
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Detail { get; set; }
        public double Price { get; set; }
        public bool Available { get; set; }
        public string ItemSubCategory { get; set; }
        public string Ingredients { get; set; }
        public MenuItemVariantGroup VariantGroup { get; set; }
        public int CalorieInKB { get; set; }

        public string NutritionCount { get; set; }

        public int ServingSize { get; set; }

        /// <summary>
        /// Unlike MenuItem there is no computed average here, only the raw rating sum and count.
        /// </summary>
        public double AccumlateiveRating { get; set; }

        public int TotalRating { get; set; }

        public string ImagePath
        {
            get;
            set;
        }
        public string VideoPath { get; set; }

        public bool IsNonVeg { get; set; }

        public List<string> FilterTagList { get; set; }
    }
}
