/*
 * Holds a free-text comment as a UTF-8 blob of type 9. Each change to Text is saved at once under
 * the comment's ID.
 */
using DatabaseClasses;
using System.Collections.Generic;
using System.Text;

namespace ClientModels.Models.Measurement
{
    public class MeasurementComment : BlobContainer
    {
        public int ID { get; private set; }

        /// <summary>
        /// Takes its ID and repository from an existing container and then loads the stored text,
        /// so the container's BlobModel must already be set.
        /// </summary>
        public MeasurementComment(BlobContainer container)
        {
            ID = container.BlobModel.ID;
            Repo = container.Repo;
            LoadFromRepo(ID);
        }

        private string _text;
        public string Text
        {
            // A null text is replaced by an empty string here, so GetBlobData never has to encode
            // null.
            get => _text ?? (_text = "");
            set
            {
                if (Set(ref _text, value))
                    SaveToRepo(true, ID);
            }
        }

        public override byte[] GetBlobData() => Encoding.UTF8.GetBytes(Text);

        protected override int GetTypeID() => 9;

        /// <summary>
        /// Loading assigns through Text, so a stored text that differs from the current one also
        /// passes through the setter's save call.
        /// </summary>
        protected override void ReadFromBlobData()
        {
            if (BlobModel?.Data?.Length > 0)
                Text = new string(Encoding.UTF8.GetChars(BlobModel.Data));
            else
                Text = "";
        }

        public override void OnBlobSuccess(List<byte> response)
        {
        }
    }
}
