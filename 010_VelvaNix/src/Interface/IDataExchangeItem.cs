/*
 * Describes a selectable item that holds child items of the same type, raises an event when its
 * selection changes, reports selected counts and saves.
 */
using System;
using System.Collections.ObjectModel;

namespace VelvaNix.Interface
{
    public interface IDataExchangeItem
    {
        event Action<IDataExchangeItem> SelectionChanged;
        string Label { get;  }
        ObservableCollection<IDataExchangeItem> Items { get;  }
        bool IsSelected { get; set; }
        string Status { get;  }

        int GetCountOfSelected();
        bool SaveToDB();
    }
}
