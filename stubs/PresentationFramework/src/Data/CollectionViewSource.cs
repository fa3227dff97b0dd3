// Stand-in for the test host: WPF's System.Windows.Data.CollectionViewSource.GetDefaultView (see
// PresentationFramework.csproj). As in WPF, each collection has one default view, which enumerates
// the collection as it is and passes on its changes; the view models sort, filter and group nothing.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace System.Windows.Data
{
    public class CollectionViewSource
    {
        private static readonly ConditionalWeakTable<object, ICollectionView> Views = new ConditionalWeakTable<object, ICollectionView>();

        public static ICollectionView GetDefaultView(object source) =>
            source == null ? null : Views.GetValue(source, s => new CollectionView((IEnumerable)s));
    }

    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable _source;

        public CollectionView(IEnumerable collection)
        {
            _source = collection;
            if (collection is INotifyCollectionChanged changing)
                changing.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator GetEnumerator() => _source.GetEnumerator();
    }
}
