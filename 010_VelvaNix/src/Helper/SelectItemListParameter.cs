using SELROVIA.DADEx.Interface;
using System;
using System.Collections.Generic;

namespace VelvaNix.Helper
{
    /// <summary>
    /// What a pick list shows (SelectItemListViewModel.Init): the items, its title, and where the
    /// choice goes, to the Message token when it is set, otherwise to OnSelection.
    /// </summary>
    public class SelectItemListParameter
    {
        public IEnumerable<ISelection> Items { get; set; }

        public string Message { get; set; }

        public Action<ISelection> OnSelection { get; set; }

        public string Title { get; set; }
    }
}
