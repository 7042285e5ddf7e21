/*
 * One callback that receives a display string for the sort text.
 */
namespace IxvoMex.Model.Interfaces
{
    public interface IOnMenuListFragmentDataChangeListner
    {
        void UpdateSortText(string display);
    }
}
