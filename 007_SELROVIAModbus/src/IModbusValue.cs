using CommandCommunication.Interface;
using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using System;
using System.Collections.Generic;

namespace SELROVIA.Modbus.Interfaces
{
    /// <summary>
    /// A measured value read from a register range that can also be stored as a blob in the
    /// repository.
    /// </summary>
    public interface IModbusValue : IMeasureValue, ISelection
    {
        /// <summary>
        /// The ID both base interfaces name.
        /// </summary>
        new int ValueID { get; }

        /// <summary>
        /// Startadresse
        /// </summary>
        int StartAddress { get; set; }

        /// <summary>
        /// Anzahl register
        /// </summary>
        int Length { get; set; }

        int EndAddress { get; }

        /// <summary>
        /// Lesen von ushorts aus einer übergebenen Liste
        /// </summary>
        /// <param name="data">Liste mit ushorts</param>
        void ReadValueFromList(List<ushort> data, DateTime requestDate, DateTime? responseDate = null);

        /// <summary>
        /// Löschen alter Items
        /// </summary>
        void Reset();

        /// <summary>
        /// Clears the blob data kept for the repository.
        /// </summary>
        void ResetBlob();

        /// <summary>
        /// Returns whether saving worked; refID defaults to 0.
        /// </summary>
        bool SaveToRepo(bool silent, int refID = 0);

        byte[] GetBlobData();

        int GetBlobDataLength();

        void OnBlobSuccess(List<byte> response);
    }
}
