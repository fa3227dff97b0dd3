/*
 * Builds a device request frame from an address, a command identifier and optional payload bytes,
 * and hands it to SendCommand subscribers. Subclasses supply the payload through GetPayloadBytes
 * and handle the reply in OnBlobSuccess. GetCommand wires OnBlobSuccess in as the success callback
 * and OnError as the error callback, so replies and failures come back into the same instance that
 * sent the request.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DatabaseClasses;
using System;
using System.Collections.Generic;
using System.Text;

namespace DadexModels.Model.Commands
{
    public abstract class DadexDataModel : BlobContainer
    {
        protected int _errorCount;

        /// <summary>
        /// Uses one value both as the request length and as the expected reply length.
        /// </summary>
        protected DadexDataModel(CommandState commandID, Address address, int modbusLength, IBlobRepository repo)
            : this(commandID, address, modbusLength, modbusLength, repo)
        {
        }

        protected DadexDataModel(CommandState commandID, Address address, int modbusLength, int toReceiveLength, IBlobRepository repo)
        {
            CommandId = commandID;
            Address = address;
            ModbusLength = modbusLength;
            ToReceiveLength = toReceiveLength;
            Repo = repo;
        }

        public int ToReceiveLength { get; protected set; }
        public CommandState CommandId { get; protected set; }
        public Address Address { get; protected set; }
        public virtual int ModbusLength { get; protected set; }

        public event Action<ICommandWithActions> SendCommand;

        /// <summary>
        /// Builds a new command on every call, so payload changes made before the call are picked
        /// up. Nothing is sent if no handler is attached.
        /// </summary>
        public void SendCommandInvoke()
        {
            SendCommand?.Invoke(GetCommand());
        }

        /// <summary>
        /// Removes every SendCommand subscriber at once.
        /// </summary>
        public void ResetSendCommandEvent()
        {
            SendCommand = null;
        }

        /// <summary>
        /// Frame layout is four bytes of address, then four bytes of length, then the payload
        /// bytes, with each number in BitConverter's platform byte order. The length counts
        /// two-byte units, so an 8-byte payload gives 4. With no payload, ModbusLength is sent as
        /// the length and no bytes follow.
        /// </summary>
        protected List<byte> GetPayload()
        {
            var payloadBytes = GetPayloadBytes();
            var payloadLength = payloadBytes != null ? payloadBytes.Count / 2 : ModbusLength;
            var ret = new List<byte>(BitConverter.GetBytes((uint)Address));
            ret.AddRange(BitConverter.GetBytes(payloadLength));
            if (payloadBytes != null)
            {
                ret.AddRange(payloadBytes);
            }
            return ret;
        }

        protected virtual ICommandWithActions GetCommand()
        {
            return new CommandWithActions
            {
                Payload = GetPayload(),
                CommandId = (ushort)CommandId,
                OnSuccess = OnBlobSuccess,
                OnError = OnError,
                ToReceiveLength = ToReceiveLength
            };
        }

        protected virtual IList<byte> GetPayloadBytes()
        {
            return null;
        }

        public event Action<Exception> ErrorOccurred;

        /// <summary>
        /// Forwards transport errors to ErrorOccurred subscribers and does nothing if none is
        /// attached.
        /// </summary>
        public void OnError(Exception ex)
        {
            ErrorOccurred?.Invoke(ex);
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            var cloned = (DadexDataModel)clone;
        }
    }
}
