/*
 * Stores a measurement's free-text comment as UTF-8 bytes in a blob, reusing the blob ID of the
 * container it is built from.
 */
using DatabaseClasses;
using System.Collections.Generic;
using System.Text;

namespace ClientModels
{
    public class MeasurementComment : BlobContainer
    {
        public int ID { get; private set; }

        private string _text;
        public string Text
        {
            // Never returns null: a null field is replaced with "" on first read, which
            // GetBlobData relies on.
            get => _text ?? (_text = "");
            set
            {
                // Every real change is written back at once through SaveToRepo, including one made
                // when ReadFromBlobData sets the loaded text.
                if (Set(ref _text, value))
                {
                    SaveToRepo(true, ID);
                }
            }
        }

        public MeasurementComment(BlobContainer container)
        {
            ID = container.BlobModel.ID;
            Repo = container.Repo;
            LoadFromRepo(ID, false);
        }

        public override byte[] GetBlobData()
        {
            return Encoding.UTF8.GetBytes(Text);
        }

        protected override int GetTypeID()
        {
            return (int)MeasurementBlobTypes.Comment;
        }

        protected override void ReadFromBlobData()
        {
            // A missing blob, missing data or zero bytes all yield an empty comment.
            if (BlobModel?.Data?.Length > 0)
            {
                Text = new string(Encoding.UTF8.GetChars(BlobModel.Data));
            }
            else
            {
                Text = "";
            }
        }

        public override void OnBlobSuccess(List<byte> response)
        {
        }
    }
}
