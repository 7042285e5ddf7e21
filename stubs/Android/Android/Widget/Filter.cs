// Stands in for Android.Widget.Filter and IFilterable: filters an adapter's rows by a text; the stand-in runs
// PerformFiltering and PublishResults at once, on the UI thread, then tells the listener how many rows matched.
using Java.Lang;

namespace Android.Widget
{
    public abstract class Filter : Object
    {
        public void InvokeFilter(ICharSequence constraint, IFilterListener listener)
        {
            var results = PerformFiltering(constraint);
            PublishResults(constraint, results);
            listener?.OnFilterComplete(results?.Count ?? 0);
        }

        protected abstract FilterResults PerformFiltering(ICharSequence constraint);

        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public interface IFilterListener
        {
            void OnFilterComplete(int count);
        }

        public class FilterResults : Object
        {
            public Object Values { get; set; }

            public int Count { get; set; }
        }
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }
}
