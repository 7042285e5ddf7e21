/*
 * Menu item model with pricing, media, ratings and related items, plus display helpers for a
 * detail preview and a read-more toggle. Identity is by Name alone: Equals and GetHashCode both
 * use Name, so two items with different Ids but the same Name are equal, and a null Name hashes to
 * 0. Name, Price and Detail carry the Preserve attribute.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace IxvoMex.Model
{
    public class MenuItem
    {
        public string Id { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        public double Price { get; set; }

        public Category Category { get; set; }

        public string ItemSubCategory { get; set; }

        public bool Available { get; set; }

        public string ImagePath { get; set; }

        public string CompleteImagePath { get; set; }

        public int Quantity { get; set; }

        [Preserve]
        public string Detail { get; set; }

        public byte[] ImageBytes { get; set; }

        public int ServingSize { get; set; }

        public int CalorieInKB { get; set; }

        public string Ingredients { get; set; }

        public List<MenuItem> RelatedItems { get; set; }

        /// <summary>
        /// Alternate items in case the main item is not there 
        /// </summary>
        public List<MenuItem> AlternateItems { get; set; }

        public List<MenuItemAddOn> AddOns { get; set; }

        public int ClientId { get; set; }

        public double AccumlateiveRating { get; set; }

        public List<string> SearchKeyWords { get; set; }

        public int TotalRating { get; set; }

        /// <summary>
        /// Averages AccumlateiveRating over TotalRating and rounds to one decimal, e.g. 23 over 5
        /// gives 4.6. With no ratings it returns 0 instead of dividing by zero.
        /// </summary>
        public double AvgRating
        {
            get
            {
                if (TotalRating != 0)
                {
                    return Math.Round(AccumlateiveRating / TotalRating, 1);
                }

                return 0;
            }


        }

        public ItemOffer Offer { get; set; }

        public string NutritionCount { get; set; }

        public double DisplayOrderId { get; set; }

        public bool IsNonVeg { get; set; }

        public int NumberOfTimeSold { get; set; }

        public List<string> FilterTagList { get; set; }

        public override int GetHashCode()
        {
            if (Name == null)
                return 0;

            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                MenuItem other = obj as MenuItem;

                // An object that is not a MenuItem is never equal; string.Equals treats two null
                // Names as equal.
                if (other == null) return false;

                return string.Equals(Name, other.Name);
            }
            else
            {
                return false;
            }
        }

        public MenuItem() : base()
        {
            // ReadLessCurrentStateOn starts true for every new item.
            ReadLessCurrentStateOn = true;
        }

        public string DetailPreview
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Detail))
                {
                    return string.Empty;
                }

                // Cuts Detail to at most 60 characters and always appends an ellipsis, so a
                // 10-character Detail also gains "...".
                return this.Detail.Substring(0, Math.Min(this.Detail.Length, 60)) + "...";
            }
        }
        public bool ShowReadMoreOption
        {
            get
            {
                // True only for a non-blank Detail of 60 or more characters, so a Detail of
                // exactly 60 offers read-more even though the preview keeps all 60 characters.
                return !string.IsNullOrWhiteSpace(Detail) && (this.Detail.Length >= 60); 
            }
        }

        /// <summary>
        /// A plain stored toggle that nothing in this class reads.
        /// </summary>
        public bool ReadLessCurrentStateOn
        {
            get;
            set;
        }

        public string VideoPath { get; set; }

        public string PlayVideoText { get; set; }
    }
}
