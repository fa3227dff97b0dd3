// Stand-in for a DADEx gas analyser, written from the callers in 001 (BTDeviceModel, BTDataHelper),
// 004 (the Model/Commands requests and the SELROVIA.DADEx.Types records) and 005 (HIDDataHelper).
// It listens on the TCP endpoint it is given (port 0 picks a free one), as the serial Bluetooth
// link would carry the frames, and answers each request frame:
//   request: command high, command low, send counter, receive counter, total words, words in this
//            frame, payload (4-byte address, 4-byte word length, data; all little-endian);
//   answer:  command high, command low, total words, words in this frame, data
// (a USB HID report is the same frame behind a report ID). Read (0x0400) answers the DeviceInfo32
// block at DeviceInfo1, the DeviceStatus32 block at DeviceStatus (its count of live values and of
// measure programs), its measure programs (MeasureProgramId, then 20-byte names), the
// MeasurementID32 of its live values, the MeasureInfo32 it measures with, and the values (floats)
// of the directory, which read zero while no program runs. Write (0x0401) at MeasurementInfo
// starts the program it names (0 stops it; O2 reference 255 keeps the device's own) and answers
// the MeasureInfo32 now in force; at MeasureValues it takes the directory (the live values named
// by measurement number, in that order) and answers how many of them it knows. ReadWrite (0x0402)
// at the Commands address runs the command code in the first 4 data bytes and answers in packets,
// each with an 8-byte header (bytes 0-3 the command code, which the program does not read; 4-5 the
// packet number from 1; 6-7 the packet count) before the result. It keeps its own sites and
// measurements: sites come by WriteSite and measurements by AddMeasurement (made on the device);
// the delete commands remove them; "name of site" answers the site's reference and the lines it
// stored. Its live values come by SetLiveValue (what its sensors read). While told to be busy it
// answers with GeneralError32 (high bit of the command high byte set, ErrorNumber
// ErrorState.IsBusy). Requests it has no answer for (other addresses and command codes) stay
// unanswered.
using DadexModels.Model.Commands;
using SELROVIA.DADEx.Types;
using SELROVIA.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Analyser
{
    public class AnalyserStandIn : IDisposable
    {
        private const int RequestHeaderLength = 6;
        private const int PacketHeaderLength = 8;
        private const int MaxFrameBytes = 255 * 2;

        /// <summary>
        /// The measure programs it offers: number and name.
        /// </summary>
        private static readonly (uint Number, string Name)[] Programs = { (1, "Flue gas"), (7, "Zeroing") };

        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<StoredSite> _sites = new List<StoredSite>();
        private readonly List<StoredMeasurement> _measurements = new List<StoredMeasurement>();
        private readonly List<LiveValue> _liveValues = new List<LiveValue>();
        private readonly List<LiveValue> _directory = new List<LiveValue>();
        private readonly object _lock = new object();
        private uint _lastSiteRef;
        private uint _lastMeasurementRef;
        private int _busyRequests;
        // Waiting (program 0) with natural gas and an O2 reference of 3 %.
        private MeasureInfo32 _measureInfo = new MeasureInfo32 { FuelNumber = 2, O2Ref = 3, PurgeLimit = 255 };

        public AnalyserStandIn(IPAddress address, int port, string serial)
        {
            Serial = serial;
            _listener = new TcpListener(address, port);
            _listener.Start();
            EndPoint = (IPEndPoint)_listener.LocalEndpoint;
            Accept();
        }

        public IPEndPoint EndPoint { get; }

        public string Serial { get; }

        /// <summary>
        /// Request frames received so far, busy answers included.
        /// </summary>
        public int Requests { get; private set; }

        public IList<StoredSite> Sites
        {
            get { lock (_lock) return _sites.ToList(); }
        }

        public int CountOfMeasurements
        {
            get { lock (_lock) return _measurements.Count; }
        }

        /// <summary>
        /// Answers the next requests busy.
        /// </summary>
        public void BusyFor(int requests)
        {
            lock (_lock) _busyRequests = requests;
        }

        /// <summary>
        /// Stores a measurement as the device does at its end, and returns its reference.
        /// </summary>
        public uint AddMeasurement(DateTime date, MeasureInfo32 info, uint siteRef, byte[] data)
        {
            lock (_lock)
            {
                _measurements.Add(new StoredMeasurement { Ref = ++_lastMeasurementRef, Date = date, Info = info, SiteRef = siteRef, Data = data });
                return _lastMeasurementRef;
            }
        }

        /// <summary>
        /// Sets what its sensor for the live value (MeasurementID32) reads; a new one is added to its
        /// live values.
        /// </summary>
        public void SetLiveValue(uint id, float value)
        {
            lock (_lock)
            {
                var live = _liveValues.FirstOrDefault(v => v.Id == id);
                if (live == null)
                {
                    _liveValues.Add(live = new LiveValue { Id = id });
                }
                live.Value = value;
            }
        }

        /// <summary>
        /// Closes the open connections, as when the device goes out of reach; new ones are taken.
        /// </summary>
        public void DropConnections()
        {
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Client.Close();
                }
                _clients.Clear();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            DropConnections();
        }

        private async void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
                {
                    return;
                }
                lock (_clients) _clients.Add(client);
                Serve(client);
            }
        }

        private async void Serve(TcpClient client)
        {
            var pending = new List<byte>();
            var buffer = new byte[1024];
            try
            {
                var stream = client.GetStream();
                int count;
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(count));
                    while (pending.Count >= RequestHeaderLength && pending.Count >= RequestHeaderLength + pending[5] * 2)
                    {
                        var length = RequestHeaderLength + pending[5] * 2;
                        var answer = Answer(pending.GetRange(0, length).ToArray());
                        pending.RemoveRange(0, length);
                        await stream.WriteAsync(answer, 0, answer.Length);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            finally
            {
                lock (_clients) _clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>
        /// The answer frames to one request frame (without report ID); empty when unanswered.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            lock (_lock)
            {
                Requests++;
                if (_busyRequests > 0)
                {
                    _busyRequests--;
                    return Frame((byte)(request[0] | GeneralError32.ErrorFlag), request[1], BitConverter.GetBytes((uint)ErrorState.IsBusy));
                }
                var payload = request.Skip(RequestHeaderLength).Take(request[5] * 2).ToArray();
                var address = (Address)BitConverter.ToUInt32(payload, 0);
                var words = BitConverter.ToInt32(payload, 4);
                var data = payload.Skip(8).ToArray();
                switch ((CommandState)(uint)(request[0] << 8 | request[1]))
                {
                    case CommandState.Read:
                        var block = Read(address);
                        return block == null ? new byte[0] : Frame(request[0], request[1], block.Take(words * 2).ToArray());
                    case CommandState.Write:
                        var written = Write(address, data);
                        return written == null ? new byte[0] : Frame(request[0], request[1], written);
                    case CommandState.ReadWrite when address == Address.Commands && data.Length >= 4:
                        var result = Run((Commands)BitConverter.ToUInt32(data, 0), data.Skip(4).ToArray());
                        return result == null ? new byte[0] : Packets(request[0], request[1], data.Take(4).ToArray(), result);
                }
                return new byte[0];
            }
        }

        private byte[] Read(Address address)
        {
            switch (address)
            {
                case Address.DeviceInfo1:
                    // MIN (20 ASCII bytes), UnitType, Softwareversion, Country, DadexVersion 2: the
                    // device stores sites and measurements.
                    var info = new byte[DeviceInfo32.Size];
                    Encoding.ASCII.GetBytes(Serial, 0, Math.Min(Serial.Length, 20), info, 0);
                    BitConverter.GetBytes(1u).CopyTo(info, 20);
                    BitConverter.GetBytes(100u).CopyTo(info, 24);
                    BitConverter.GetBytes(2u).CopyTo(info, 32);
                    return (DeviceInfo32)info;
                case Address.DeviceStatus:
                    // MSC1 (no transfer asked, no multi measurements), then the counts of live
                    // values and of measure programs.
                    return new byte[4].Concat(BitConverter.GetBytes((ushort)_liveValues.Count)).Concat(BitConverter.GetBytes((ushort)Programs.Length)).ToArray();
                case Address.MeasureProgrammIDs:
                    // Bit 16: the device offers the program.
                    return Programs.SelectMany(p => BitConverter.GetBytes(p.Number | 0x10000)).ToArray();
                case Address.MeasureProgrammStrings:
                    return Programs.SelectMany(p => Encoding.ASCII.GetBytes(p.Name.PadRight(20, '\0'))).ToArray();
                case Address.MeasurementIds:
                    return _liveValues.SelectMany(v => BitConverter.GetBytes(v.Id)).ToArray();
                case Address.MeasurementInfo:
                    return _measureInfo;
                case Address.MeasureValues:
                    return _directory.SelectMany(v => BitConverter.GetBytes(_measureInfo.MeasureProgram == 0 ? 0f : v.Value)).ToArray();
            }
            return null;
        }

        private byte[] Write(Address address, byte[] data)
        {
            switch (address)
            {
                case Address.MeasurementInfo when data.Length >= 4:
                    _measureInfo = new MeasureInfo32 { MeasureProgram = data[0], FuelNumber = data[1], O2Ref = data[2] == 255 ? _measureInfo.O2Ref : data[2], PurgeLimit = data[3] };
                    return _measureInfo;
                case Address.MeasureValues:
                    _directory.Clear();
                    for (var i = 0; i + 4 <= data.Length; i += 4)
                    {
                        var number = BitConverter.ToUInt32(data, i);
                        _directory.AddRange(_liveValues.Where(v => (v.Id & 0xFFFF) == number).Take(1));
                    }
                    return BitConverter.GetBytes(_directory.Count);
            }
            return null;
        }

        private byte[] Run(Commands command, byte[] arguments)
        {
            switch (command)
            {
                case Commands.CountOfSites:
                    return BitConverter.GetBytes(_sites.Count);
                case Commands.NameOfSite:
                    var site = _sites.ElementAtOrDefault((int)BitConverter.ToUInt32(arguments, 0));
                    return site == null ? new byte[0] : BitConverter.GetBytes(site.Ref).Concat(site.Text).ToArray();
                case Commands.CountOfMeasurements:
                    return BitConverter.GetBytes(_measurements.Count);
                case Commands.GetMeasurement:
                    return MeasurementBytes(_measurements.ElementAtOrDefault(BitConverter.ToInt32(arguments, 0)), false, true);
                case Commands.GetMeasurementFromRef:
                    var measurementRef = BitConverter.ToUInt32(arguments, 0);
                    return MeasurementBytes(_measurements.FirstOrDefault(m => m.Ref == measurementRef), false, true);
                case Commands.GetMeasurementInfo:
                    return MeasurementBytes(_measurements.ElementAtOrDefault(BitConverter.ToInt32(arguments, 0)), true, false);
                case Commands.WriteSite:
                    return BitConverter.GetBytes(WriteSite(arguments) ? 1 : 0);
                case Commands.DeleteAllSites:
                    _sites.Clear();
                    return BitConverter.GetBytes(1);
                case Commands.DeleteAllMeasurements:
                    _measurements.Clear();
                    return BitConverter.GetBytes(1);
                case Commands.DeleteSitesWithMeasurements:
                    _measurements.RemoveAll(m => _sites.Any(s => s.Ref == m.SiteRef));
                    _sites.Clear();
                    return BitConverter.GetBytes(1);
            }
            return null;
        }

        /// <summary>
        /// SavedMeasurement (date, measure info, site reference), for the info the measurement's
        /// reference after it (SavedMeasurementInfo), for the whole measurement its data.
        /// </summary>
        private static byte[] MeasurementBytes(StoredMeasurement measurement, bool withRef, bool withData)
        {
            if (measurement == null)
            {
                return new byte[0];
            }
            var bytes = new List<byte>(BitConverter.GetBytes(Calendar.DateTimeToUInt32(measurement.Date, Calendar.DateType.D1970)));
            bytes.AddRange((byte[])measurement.Info);
            bytes.AddRange(BitConverter.GetBytes(measurement.SiteRef));
            if (withRef)
            {
                bytes.AddRange(BitConverter.GetBytes(measurement.Ref));
            }
            if (withData)
            {
                bytes.AddRange(measurement.Data);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// A site is five lines, each ending in a newline: site number, name, name for the
        /// address, street and number, postal code and city; zero bytes may follow.
        /// </summary>
        private bool WriteSite(byte[] text)
        {
            var lines = new List<byte[]>();
            var start = 0;
            for (var i = 0; i < text.Length && lines.Count < 5; i++)
            {
                if (text[i] == (byte)'\n')
                {
                    lines.Add(text.Skip(start).Take(i - start).ToArray());
                    start = i + 1;
                }
            }
            if (lines.Count < 5)
            {
                return false;
            }
            _sites.Add(new StoredSite(++_lastSiteRef, lines));
            return true;
        }

        private static byte[] Packets(byte command0, byte command1, byte[] commandCode, byte[] result)
        {
            var data = result.Length % 2 == 0 ? result : result.Concat(new byte[1]).ToArray();
            var chunk = MaxFrameBytes - PacketHeaderLength;
            var count = Math.Max(1, (data.Length + chunk - 1) / chunk);
            var frames = new List<byte>();
            for (var number = 1; number <= count; number++)
            {
                var packet = new List<byte>(commandCode);
                packet.AddRange(BitConverter.GetBytes((short)number));
                packet.AddRange(BitConverter.GetBytes((short)count));
                packet.AddRange(data.Skip((number - 1) * chunk).Take(chunk));
                frames.AddRange(Frame(command0, command1, packet.ToArray()));
            }
            return frames.ToArray();
        }

        private static byte[] Frame(byte command0, byte command1, byte[] data)
        {
            var words = (byte)(data.Length / 2);
            return new[] { command0, command1, words, words }.Concat(data).ToArray();
        }

        private class StoredMeasurement
        {
            public uint Ref;
            public DateTime Date;
            public MeasureInfo32 Info;
            public uint SiteRef;
            public byte[] Data;
        }

        private class LiveValue
        {
            public uint Id;
            public float Value;
        }
    }

    /// <summary>
    /// A site stored in the stand-in, its lines as the program sent them.
    /// </summary>
    public class StoredSite
    {
        private readonly IList<byte[]> _lines;

        public StoredSite(uint reference, IList<byte[]> lines)
        {
            Ref = reference;
            _lines = lines;
        }

        public uint Ref { get; }

        /// <summary>
        /// The lines, each ending in a newline.
        /// </summary>
        public byte[] Text => _lines.SelectMany(l => l.Concat(new[] { (byte)'\n' })).ToArray();

        public string SiteNo => Encoding.Default.GetString(_lines[0]);

        public string Name => Encoding.Default.GetString(_lines[1]);
    }
}
