/*
 * Base for every device data model: it stores the command state, device address and register
 * lengths, and turns them into a command object whose success and error callbacks lead back into
 * the model. Subclasses supply extra payload bytes and a response handler, and InvokeStartSend
 * hands the finished command to whoever subscribed to StartSend.
 */
using CommandCommunication;
using CommandCommunication.Interface;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace DadexModels.Model
{
    public abstract class DadexDataModel : BlobContainer
    {
        /// <summary>
        /// Uses the same value for the register count and the expected receive length.
        /// </summary>
        protected DadexDataModel(CommandState commandID, Address address, int modbusLength, IBlobRepository repo)
         : this(commandID, address, modbusLength, modbusLength, repo) { }

        #region ctors
        protected DadexDataModel(CommandState commandID, Address address, int modbusLength, int toReceiveLength, IBlobRepository repo)
        {
            CommandId = commandID;
            Address = address;
            ModbusLength = modbusLength;
            ToReceiveLength = toReceiveLength;
            Repo = repo;
        }
        #endregion

        #region properties
        public int ToReceiveLength
        {
            get;
            protected set;
        }

        public CommandState CommandId
        {
            get;
            protected set;
        }

        public Address Address
        {
            get;
            protected set;
        }

        /// <summary>
        /// Virtual so subclasses may compute it; a negative value tells GetPayload to derive the
        /// count from the payload bytes.
        /// </summary>
        public virtual int ModbusLength { get; protected set; }

        /// <summary>
        /// Retry counter for subclasses; DirectoryWriter uses it to limit resends.
        /// </summary>
        protected int ErrorCount { get; set; }
        #endregion

        public event Action<ICommandWithActions> StartSend;

        /// <summary>
        /// Because of the null-conditional call, GetCommand is only built when at least one handler
        /// is subscribed.
        /// </summary>
        public void InvokeStartSend()
        {
            StartSend?.Invoke(GetCommand());
        }

        public void ResetStartSendEvent()
        {
            StartSend = null;
        }

        #region private
        /// <summary>
        /// Layout is a 4-byte address, a 4-byte register count, then any subclass bytes;
        /// ModbusLength -1 with 8 payload bytes writes a count of 4.
        /// </summary>
        protected List<byte> GetPayload()
        {
            var payload = new List<byte>();

            payload.AddRange(BitConverter.GetBytes((uint)this.Address));


            var bytes = GetPayloadBytes(); ;

            var modbusLength = this.ModbusLength;

            if (modbusLength < 0 && bytes != null)
                modbusLength = bytes.Count / 2;

            payload.AddRange(BitConverter.GetBytes(modbusLength));
            if (bytes != null)
                payload.AddRange(bytes);

            return payload;
        }

        protected virtual ICommandWithActions GetCommand()
        {
            return new CommandWithActions()
            {
                Payload = this.GetPayload(),
                CommandId = (ushort)CommandId,
                OnSuccess = OnBlobSuccess,
                OnError = OnError,
                ToReceiveLength = ToReceiveLength,

            };
        }

        protected virtual IList<byte> GetPayloadBytes()
        {
            return null;
        }
        #endregion

        public event Action<Exception> ErrorOccurred;
        public void OnError(Exception ex)
        {
            ErrorOccurred?.Invoke(ex);
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            var o = (DadexDataModel)clone;
        }
    }
}
