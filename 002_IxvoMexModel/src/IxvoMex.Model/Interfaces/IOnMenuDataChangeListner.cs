/*
 * Callback contract for menu changes: sort selection, item quantity changes within a category,
 * category filtering, and applying or clearing a kind-of filter.
 */
namespace IxvoMex.Model.Interfaces
{
    public interface IOnMenuDataChangeListner
    {
        void OnSort(int selectedSortOrder, string selectedSortText);
        void OnQuantityChange(string itemId, string categoryName, int categoryOrderId, int quantity);
        void OnCategoryFilter(string categoryName);
        void OnKindOfFilterApplied(string kindOf);
        void OnKindOfFilterCleared();
    }
}
