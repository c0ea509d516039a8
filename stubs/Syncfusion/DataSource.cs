// Stand-in replacement for Syncfusion.DataSource (Syncfusion.DataSource.Portable): the data view behind SfListView —
// filtering (Filter + RefreshFilter) and grouping (GroupDescriptors → GroupResult with Key) done for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    public class GroupResult
    {
        internal GroupResult(object key) { Key = key; }
        public object Key { get; }
        public IList<object> Items { get; internal set; } = new List<object>();
        public int Count => Items.Count;
    }

    public class DataSource
    {
        readonly Dictionary<object, GroupResult> groups = new Dictionary<object, GroupResult>();

        public Predicate<object> Filter { get; set; }
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public IEnumerable Source { get; set; }

        public event EventHandler FilterChanged;

        public void RefreshFilter() => FilterChanged?.Invoke(this, EventArgs.Empty);

        // The items that pass the filter, in source order.
        public IList<object> DisplayItems
            => Source == null ? new List<object>() : Source.Cast<object>().ToList().Where(i => Filter == null || Filter(i)).ToList();

        // Groups in the order their first item appears; empty when nothing groups.
        internal IList<GroupResult> Groups()
        {
            // Only the first descriptor counts, so groups are one level deep, whereas Syncfusion's
            // DataSource nests one level per descriptor.
            var descriptor = GroupDescriptors.FirstOrDefault();
            if (descriptor == null) return new List<GroupResult>();
            var result = new List<GroupResult>();
            var nullKey = new object();
            foreach (var item in DisplayItems)
            {
                var key = item?.GetType().GetProperty(descriptor.PropertyName)?.GetValue(item);
                var k = key ?? nullKey;
                if (!groups.TryGetValue(k, out var g)) groups[k] = g = new GroupResult(key);
                if (!result.Contains(g)) { g.Items = new List<object>(); result.Add(g); }
                g.Items.Add(item);
            }
            return result;
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public static class DataSourceExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new ObservableCollection<T>(source);
    }
}
