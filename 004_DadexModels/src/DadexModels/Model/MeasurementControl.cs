/*
 * Converts the list of measurement programs (controls) between a model and a binary blob of type
 * 206. Each record holds a 2-byte number, a 1-byte availability flag, a 2-byte name length and
 * then that many UTF-7 name bytes, all written with BitConverter's machine byte order. GetBlobData
 * writes Controls as consecutive records. OnBlobSuccess parses BlobModel.Data back into Controls.
 */
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DadexModels.Model
{
    public class MeasurementControl : BlobContainer
    {
        #region Size of struct Control
        private const int ID_SIZE = 2;
        private const int IS_AVAILABLE_SIZE = 1;
        private const int LENGTH_SIZE = 2;
        private const int TOTAL_SIZE = ID_SIZE + IS_AVAILABLE_SIZE + LENGTH_SIZE;
        #endregion

        /// <summary>
        /// Offsets of each field relative to a record starting at i. For i = 0: number at 0–1, flag
        /// at 2, length at 3–4, name from 5.
        /// </summary>
        private static int IndexId(int i) => i;
        private static int IndexIsAvailable(int i) => IndexId(i) + ID_SIZE;
        private static int IndexLength(int i) => IndexIsAvailable(i) + IS_AVAILABLE_SIZE;
        private static int IndexName(int i) => IndexLength(i) + LENGTH_SIZE;

        /// <summary>
        /// Calls the parameterless base constructor, then assigns the repository used for loading
        /// and saving.
        /// </summary>
        public MeasurementControl(CommandCommunication.Interface.ISelectedControlRepository repo) : base()
        {
            Repo = repo;
        }
        public ControlsModel<Controls> Controls { get; set; }
        protected override int GetTypeID() => 206;
        public override byte[] GetBlobData()
        {
            // With no Controls there is nothing to store, and null is returned.
            if (Controls == null) return null;

            List<byte> data = new List<byte>();
            foreach (ControlsControl control in Controls.XMLFields.Control)
            {
                data.AddRange(BitConverter.GetBytes((short)(control.Number)));
                // BitConverter writes a bool as a single byte, which matches IS_AVAILABLE_SIZE.
                data.AddRange(BitConverter.GetBytes(control.IsAvailable));
                data.AddRange(BitConverter.GetBytes((UInt16)Encoding.UTF7.GetByteCount(control.Name)));
                data.AddRange(Encoding.UTF7.GetBytes(control.Name));
            }
            return data.ToArray();
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // The response only decides whether parsing runs; the bytes parsed are read from
            // BlobModel.Data.
            if (response?.Count > 0)
            {
                List<ControlsControl> controls = new List<ControlsControl>();

                // Each pass moves past the fixed header here and past the name at the end of the
                // body. For example, a record at 0 with a 4-byte name puts the next record at 9.
                for (int i = 0; i < BlobModel.Data.Length; i += TOTAL_SIZE)
                {
                    short length = BitConverter.ToInt16(BlobModel.Data, IndexLength(i));
                    // Parsing stops when the declared name would run past the end of the data.
                    if (BlobModel.Data.Length < IndexName(i) + length) break;
                    int id = BitConverter.ToInt16(BlobModel.Data, IndexId(i));
                    ControlsControl control = new ControlsControl
                        {
                            Id = $"{id}",
                            Number = id,
                            IsAvailable = true,
                            Name = Encoding.UTF7.GetString(BlobModel.Data, IndexName(i), length)
                        };
                    // Records with number 0 or an empty name are skipped, but their bytes are
                    // still stepped over.
                    if (control.Number != 0 && !string.IsNullOrEmpty(control.Name))
                    {
                        controls.Add(control);
                    }
                    i += length;
                }
                // Leaves Controls null when no valid record was found, so callers fall back to
                // other program sources.
                Controls = controls.Count > 0 ? new ControlsModel<Controls>(new Controls { Control = controls.ToArray() }) : null;
            }
        }
    }
}
