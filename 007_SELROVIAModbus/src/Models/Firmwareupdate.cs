/*
 * Drives a file upload to a Modbus device in parts. SetFile reads the file, builds a
 * zero-terminated name and splits the bytes into parts sized by the content command's Length. For
 * each part, the members support this cycle: write FileContent and FileSize, call File_Written,
 * then poll HasWritten, with RecheckWrittenBytes limiting the polls and File_Rewrite rolling back
 * a failed part. File_NextPart moves to the next part, and Reset clears all upload state, while
 * WrittenFileSize and TotalFileSize raise change notifications for progress.
 */
using GalaSoft.MvvmLight;
using SELROVIA.Modbus.Extensions;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models.Values;
using SELROVIA.Modbus.Models.Values.Commands;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SELROVIA.Modbus.Models
{
  public class Firmwareupdate : ObservableObject
  {
    /// <summary>
    /// Upper bound on the number of true results RecheckWrittenBytes gives for one part.
    /// </summary>
    private const int MAX_RETRY_WRITTEN_BYTES = 10;
    /// <summary>
    /// File_Rewrite returns false on its fifth call for the same part, so at most four rewrites are
    /// allowed.
    /// </summary>
    private const int MAX_RETRY_REWRITE_FILE = 5;
    private readonly IEnumerable<IModbusValue> _modbusValues;
    private IEnumerable<IEnumerable<byte>> payload_filecontent;
    /// <summary>
    /// Index of the part that FileContent, FileSize and GetFileSize refer to; SetFile and Reset set
    /// it back to 0.
    /// </summary>
    private int payload_index = 0;
    private int _writtenFileSize;
    private int _retryWrittenBytes = 0;
    private int _rewriteCounter = 0;
    private int _totalFileSize;
    private byte[] _cmdSetZero;
    private byte[] _cmdDeleteFile;
    private byte[] _cmdUpdateFile;

    public Firmwareupdate(IEnumerable<IModbusValue> modbusValues)
    {
      // ToList takes a snapshot, so the filtering properties below enumerate the same fixed list
      // each time.
      _modbusValues = modbusValues.ToList();
      WrittenFileSize = 0;
    }

    public IEnumerable<IModbusValue> DeleteFile => _modbusValues.Where(mv => mv is DeleteFileCommand);
    public IEnumerable<IModbusValue> WriteFilename => _modbusValues.Where(mv => mv is WriteFilenameCommand);
    public IEnumerable<IModbusValue> WrittenBytes => _modbusValues.Where(mv => mv is WrittenBytesCommand);
    public IEnumerable<IModbusValue> WriteFileContent => _modbusValues.Where(mv => mv is WriteFileContentCommand);
    public IEnumerable<IModbusValue> WriteFileSize => _modbusValues.Where(mv => mv is WriteFileSizeCommand);
    public IEnumerable<IModbusValue> GetErrors => _modbusValues.Where(mv => mv is GetErrorsCommand);
    public IEnumerable<UpdateHelper> Addresses => _modbusValues.Select(mv => new UpdateHelper(mv, mv.StartAddress));

    public byte[] Filename { get; internal set; }
    public byte[] FileContent => payload_filecontent.ElementAt(payload_index).ToArray();
    /// <summary>
    /// Length of the current part only, not of the whole file, as four uint bytes in BitConverter's
    /// platform byte order.
    /// </summary>
    public byte[] FileSize => BitConverter.GetBytes((uint)GetFileSize());
    /// <summary>
    /// True once the device-reported count in a WrittenBytes value equals the running total kept in
    /// WrittenFileSize.
    /// </summary>
    public bool HasWritten => WrittenBytes.Any(writtenBytes => (long)((writtenBytes as ModbusValue<uint>).Value) == WrittenFileSize);
    /// <summary>
    /// Any error value that is not a ModbusValue&lt;Errors&gt;, or whose Errors value is nonzero,
    /// counts as an error.
    /// </summary>
    public bool HasErrors => GetErrors.Any(errors => (!(errors is ModbusValue<Errors>)) || (uint)(errors as ModbusValue<Errors>).Value != 0);
    public string ErrorMessage {
      get {
        // Uses the same match as HasErrors, but a match that is not a ModbusValue<Errors> casts to
        // null and gives an empty string.
        var errorObj = GetErrors.FirstOrDefault(errors => (!(errors is ModbusValue<Errors>)) || (uint)(errors as ModbusValue<Errors>).Value != 0) as ModbusValue<Errors>;
        if (errorObj != null)
        {
          return $"{errorObj.Value}";
        }
        return string.Empty;
      }
    }

    public int WrittenFileSize { get => _writtenFileSize; set => Set(ref _writtenFileSize, value); }
    public int TotalFileSize { get => _totalFileSize; set => Set(ref _totalFileSize, value); }
    /// <summary>
    /// Command words 0, 1 and 2, each encoded once as four uint bytes and then cached.
    /// </summary>
    public byte[] CmdSetZero => _cmdSetZero ?? (_cmdSetZero = GetBytes(0));
    public byte[] CmdDeleteFile => _cmdDeleteFile ?? (_cmdDeleteFile = GetBytes(1));
    public byte[] CmdUpdateFile => _cmdUpdateFile ?? (_cmdUpdateFile = GetBytes(2));

    public bool RecheckWrittenBytes
    {
      get
      {
        // Reading this getter uses up one retry; after ten true results the next read returns
        // false and restarts the count.
        if (_retryWrittenBytes >= MAX_RETRY_WRITTEN_BYTES)
        {
          _retryWrittenBytes = 0;
          return false;
        }
        _retryWrittenBytes++;
        return true;
      }
    }

    private byte[] GetFilename(string filename)
    {
      // Encodes only the file-name part of the path, followed by a zero terminator, so "fw.bin"
      // gives 7 bytes.
      var output = new List<byte>(Encoding.UTF8.GetBytes(Path.GetFileName(filename))) { 0 };
      // The limit is the Length of the first filename command, or 40 when there is none.
      var maxFilenameLength = WriteFilename.Select(v => v.Length).DefaultIfEmpty(40).FirstOrDefault();
      if (output.Count > maxFilenameLength)
      {
        throw new FormatException("Filename too long");
      }
      return output.ToArray();
    }

    private byte[] GetBytes(uint val) => BitConverter.GetBytes(val);
    private int GetFileSize() => GetAbsoluteFileSize();
    private int GetAbsoluteFileSize() => payload_filecontent.ElementAt(payload_index).Count();

    public bool SetFile(string filename)
    {
      if (string.IsNullOrWhiteSpace(filename)) { throw new ArgumentException("'filename' cannot be null or whitespace.", nameof(filename)); }

      Filename = GetFilename(filename);
      var rawFile = new List<byte>(File.ReadAllBytes(filename));
      TotalFileSize = rawFile.Count;
      // Part size is the Length of the first content command, or 244 when there is none.
      var splitsize = WriteFileContent.Select(v => v.Length).DefaultIfEmpty(244).FirstOrDefault();
      payload_filecontent = rawFile.Split(splitsize);
      payload_index = 0;

      return payload_filecontent.ElementAt(payload_index) != null;
    }

    internal bool File_NextPart()
    {
      // Clearing both counters gives each new part a fresh budget of rechecks and rewrites.
      _retryWrittenBytes = 0;
      _rewriteCounter = 0;
      payload_index++;
      // Returns false once past the last part, and also when no file is loaded, because comparing
      // with a null count is false.
      return payload_index < payload_filecontent?.Count();
    }

    internal void File_Written()
    {
      // Adds the current part's size; call this before File_NextPart, which changes the part that
      // GetFileSize measures.
      WrittenFileSize += GetFileSize();
    }

    internal bool File_Rewrite()
    {
      _rewriteCounter++;
      if (_rewriteCounter >= MAX_RETRY_REWRITE_FILE)
      { return false; }
      // Takes back the size that File_Written added so the part can be sent again; on refusal the
      // total is left unchanged.
      WrittenFileSize -= GetFileSize();
      return true;
    }

    internal void Reset()
    {
      WrittenFileSize = 0;
      TotalFileSize = 0;
      Filename = null;
      _retryWrittenBytes = 0;
      _rewriteCounter = 0;
      payload_index = 0;
      payload_filecontent = null;
    }
  }
}
