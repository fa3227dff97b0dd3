/*
 * A selectable entry with a change-notifying Name and ValueID. It has no unit, and IsAddItem is
 * false unless a subclass overrides it.
 */
using GalaSoft.MvvmLight;
using SELROVIA.DADEx.Interface;

namespace VelvaNix.Model
{
    public class SelectionModel : ViewModelBase, ISelection
    {
        private string _name;
        private int _valueID;
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Unit => "";

        public bool IsUnitAvailable => false;

        public int ValueID
        {
            get => _valueID;
            set => Set(ref _valueID, value);
        }

        public virtual bool IsAddItem => false;
    }
}
