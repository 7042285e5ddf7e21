/*
 * Menu item extended with a variant list and a parent link; its second constructor copies the
 * fields of a plain MenuItem. The copy is shallow: lists, Category, Offer and ImageBytes are
 * shared with the source, so changing them through either object affects both.
 */
using System.Collections.Generic;

namespace IxvoMex.Model
{
    public class MenuItemWithVariant : MenuItem
    {
        public List<MenuItemVariant> Variants { get; set; }

        public MenuItemWithVariant Parent { get; set; }

        public MenuItemWithVariant() : base()
        {

        }

        /// <summary>
        /// item must be non-null. ReadLessCurrentStateOn is not copied and keeps the true set by
        /// the base constructor, and Variants and Parent stay null.
        /// </summary>
        public MenuItemWithVariant(MenuItem item) : base()
        {
            Id = item.Id;
            Available = item.Available;
            CalorieInKB = item.CalorieInKB;
            Category = item.Category;
            CompleteImagePath = item.CompleteImagePath;
            Detail = item.Detail;
            Id = item.Id;
            ImageBytes = item.ImageBytes;
            ImagePath = item.ImagePath;
            VideoPath = item.VideoPath;
            Ingredients = item.Ingredients;
            ItemSubCategory = item.ItemSubCategory;
            Name = item.Name;
            Price = item.Price;
            Quantity = item.Quantity;
            RelatedItems = item.RelatedItems;
            AlternateItems = item.AlternateItems;
            ServingSize = item.ServingSize;
            AddOns = item.AddOns;
            ClientId = item.ClientId;
            NutritionCount = item.NutritionCount;
            DisplayOrderId = item.DisplayOrderId;
            TotalRating = item.TotalRating;
            AccumlateiveRating = item.AccumlateiveRating; 
            Offer = item.Offer;
            IsNonVeg = item.IsNonVeg;
            FilterTagList = item.FilterTagList;
            SearchKeyWords = item.SearchKeyWords;
            NumberOfTimeSold = item.NumberOfTimeSold;
            PlayVideoText = item.PlayVideoText;
        }
    }
}
