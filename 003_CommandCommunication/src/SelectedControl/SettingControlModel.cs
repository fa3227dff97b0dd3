/*
 * Stores the selected value IDs for one control type and identifier as a SQLite row, with the IDs
 * kept in Data as an XML-serialized List<int>. The repository constructor loads a matching row
 * first. After that, any public setter that changes a value saves the object straight back through
 * the repository.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CommandCommunication.SelectedControl
{
    /// <summary>
    /// class for Settings of all combustions controls
    /// </summary>
    public class SettingControlModel : ObservableObject, IDBObject
    {
        private ControlType _typeId;
        private int _identifier;
        private byte[] _data;

        [PrimaryKey,AutoIncrement]
        public int ID { get; set; }

        public SettingControlModel() 
        { }

        public SettingControlModel(Interface.ISelectedControlRepository repo, ControlType typeId, int identifier)
        {
            Repo = repo;
            // Loading copies the stored ID and Data into the backing fields without triggering a
            // save. Set then fixes TypeId and Identifier to the requested values.
            LoadFromRepo(typeId, identifier);
            Set(typeId, identifier);
        }

private void Set(ControlType typeId, int identifier, byte[] data = null)
{
_typeId = typeId;
_identifier = identifier;
RaisePropertyChanged(nameof(TypeId));
RaisePropertyChanged(nameof(Identifier));
if (data != null)
{
_data = data;
RaisePropertyChanged(nameof(Data));
}
}

private void CopyFrom(SettingControlModel other)
{
ID = other.ID;
Set(other.TypeId, other.Identifier, other.Data);
}

        public ControlType TypeId
        {
            get { return _typeId; }
            set
            {
                // Set returns true only on an actual change, so assigning the same value does not
                // save.
                if (Set(ref _typeId, value)) SaveToRepo();
            }
        }

        public int Identifier
        {
            get { return _identifier; }
            set
            {
                if (Set(ref _identifier, value)) SaveToRepo();
            }
        }

internal List<int> GetSavedIds()
{
// Returns null when nothing has been stored; otherwise a new list is deserialized on each call.
if (Data == null) return null;
using (var stream = new MemoryStream(Data))
{
XmlSerializer xmlser = new XmlSerializer(typeof(List<int>));
return (List<int>)xmlser.Deserialize(stream);
}
}

internal void SaveIds(List<int> ids)
{
using (MemoryStream stream = new MemoryStream())
{
XmlSerializer xmlser = new XmlSerializer(typeof(List<int>));
xmlser.Serialize(stream, ids);
Data = stream.ToArray();
}
}

        public byte[] Data
        {
            get { return _data; }
            set
            {
                // Arrays compare by reference, so any new array counts as a change and is saved
                // even if its bytes are equal.
                if (Set(ref _data, value)) SaveToRepo();
            }
        }

        [Ignore]
        public bool IsSavedInDB { get { return ID != 0; } }

        [Ignore]
        private Interface.ISelectedControlRepository Repo { get; set; }

private bool SaveToRepo()
{
if (Repo == null) return false;
// Succeeds only when a repository is present and SaveObject returns a positive result.
return Repo.SaveObject(this) > 0;
}

private bool LoadFromRepo(ControlType typeId, int identifier)
{
if (Repo == null) return false;
var returnSetting = Repo.GetTableRefWithTypIDAndIdentifier((int)typeId, identifier).FirstOrDefault();
if (returnSetting != null)
{
CopyFrom(returnSetting);
return true;
}
return false;
}
    }
}
