// Stand-in for the test host: WPF's System.ComponentModel.ICollectionView (see WindowsBase.csproj):
// a view over a collection that the view models hand to the lists and enumerate themselves.
using System.Collections;
using System.Collections.Specialized;

namespace System.ComponentModel
{
    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
    }
}
