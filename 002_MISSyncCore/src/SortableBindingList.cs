/*
 * BindingList that a bound grid can sort. ApplySortCore copies the rows, sorts them by one
 * property's values, puts them back, and then raises a single Reset notification. The three fields
 * record the current sort and are reported back through the IsSortedCore, SortPropertyCore and
 * SortDirectionCore overrides.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MISSyncCore
{
    /// <summary>
    /// A BindingList that a grid can sort by clicking a column header: the rows are reordered by
    /// the values of the chosen property.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return isSorted; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProperty; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDirection; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            List<T> items = new List<T>(Items);
            // Values are compared through IComparable, so a property whose values are not
            // comparable makes Sort throw.
            Comparer<object> comparer = Comparer<object>.Default;
            items.Sort(delegate(T x, T y)
            {
                int result = comparer.Compare(prop.GetValue(x), prop.GetValue(y));
                // Descending negates the result, so comparing 3 with 7 gives -1, which becomes 1,
                // and 7 sorts first. List.Sort is not stable, so rows with equal values may swap
                // places.
                return direction == ListSortDirection.Ascending ? result : -result;
            });

            bool raise = RaiseListChangedEvents;
            // Events are turned off while the list is cleared and refilled, so no notification
            // goes out per row. The caller's setting is restored afterwards.
            RaiseListChangedEvents = false;
            ClearItems();
            foreach (T item in items)
            {
                Add(item);
            }
            RaiseListChangedEvents = raise;

            sortProperty = prop;
            sortDirection = direction;
            isSorted = true;
            // One Reset tells bound controls to redraw the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            // The rows keep their sorted order, and only the recorded sort state is cleared.
            isSorted = false;
            sortProperty = null;
        }
    }
}
