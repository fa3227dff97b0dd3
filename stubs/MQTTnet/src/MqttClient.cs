// Stand-in for MQTTnet 5's client (MqttClientFactory, IMqttClient, MqttClientExtensions.ReconnectAsync),
// written from the callers in 008_MqttCommunication's MqttClientService: connect, subscribe,
// unsubscribe, publish (QoS 0, 1, 2), receive, keep-alive and disconnect, speaking MQTT 3.1, 3.1.1 and
// 5.0 over TCP, TLS or WebSocket. As in MQTTnet, DisconnectedAsync is raised when a connection ends and
// when a connect attempt fails, and a refused connect throws MqttConnectingFailedException.
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Adapter;
using MQTTnet.Formatter;
using MQTTnet.Protocol;

namespace MQTTnet
{
    public class MqttClientFactory
    {
        public IMqttClient CreateMqttClient() => new MqttClient();
    }

    /// <summary>
    /// These methods take no CancellationToken, DisconnectAsync takes no options, and PublishAsync
    /// and UnsubscribeAsync return no result; in MQTTnet all take a token, disconnect takes
    /// options, and both return results.
    /// </summary>
    public interface IMqttClient : IDisposable
    {
        bool IsConnected { get; }

        /// <summary>The options of the last connect.</summary>
        MqttClientOptions Options { get; }

        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;

        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options);

        Task DisconnectAsync();

        Task<MqttClientSubscribeResult> SubscribeAsync(MqttClientSubscribeOptions options);

        Task UnsubscribeAsync(MqttClientUnsubscribeOptions options);

        Task PublishAsync(MqttApplicationMessage applicationMessage);
    }

    public static class MqttClientExtensions
    {
        /// <summary>Connects again with the options of the last connect.</summary>
        public static Task ReconnectAsync(this IMqttClient client)
        {
            if (client.Options == null)
                throw new InvalidOperationException("The client has not been connected before.");
            return client.ConnectAsync(client.Options);
        }
    }

    internal sealed class MqttClient : IMqttClient
    {
        // Packet types (high nibble of the first byte).
        private const int ConnAck = 2, Publish = 3, PubAck = 4, PubRec = 5, PubRel = 6, PubComp = 7, SubAck = 9, UnsubAck = 11, Disconnect = 14;

        private static readonly MqttClientConnectResultCode[] V3ReturnCodes =
        {
            MqttClientConnectResultCode.Success, MqttClientConnectResultCode.UnsupportedProtocolVersion,
            MqttClientConnectResultCode.ClientIdentifierNotValid, MqttClientConnectResultCode.ServerUnavailable,
            MqttClientConnectResultCode.BadUserNameOrPassword, MqttClientConnectResultCode.NotAuthorized
        };

        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        // Answers awaited from the broker, by packet type and packet id.
        private readonly ConcurrentDictionary<int, TaskCompletionSource<byte[]>> _awaited = new ConcurrentDictionary<int, TaskCompletionSource<byte[]>>();
        private IDisposable _transport;
        private Stream _stream;
        private CancellationTokenSource _connection;
        private int _packetId;

        public bool IsConnected { get; private set; }

        public MqttClientOptions Options { get; private set; }

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;

        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        private bool V5 => Options?.ProtocolVersion == MqttProtocolVersion.V500;

        public async Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options)
        {
            if (IsConnected)
                throw new InvalidOperationException("The client is connected already.");
            Options = options ?? throw new ArgumentNullException(nameof(options));
            MqttClientConnectResult result;
            try
            {
                using (var timeout = new CancellationTokenSource(options.Timeout))
                using (timeout.Token.Register(Close))
                {
                    try
                    {
                        _stream = await OpenAsync(options).ConfigureAwait(false);
                        await SendAsync(EncodeConnect(options)).ConfigureAwait(false);
                        var (header, body) = await ReadPacketAsync(_stream).ConfigureAwait(false);
                        if (header >> 4 != ConnAck)
                            throw new IOException("The broker did not answer with CONNACK.");
                        result = ReadConnAck(body);
                    }
                    catch (Exception) when (timeout.IsCancellationRequested)
                    {
                        throw new TimeoutException("The broker did not answer in time.");
                    }
                }

                if (result.ResultCode != MqttClientConnectResultCode.Success)
                    throw new MqttConnectingFailedException($"Connecting with MQTT server failed ({result.ResultCode}).", null);
            }
            catch (Exception e)
            {
                Close();
                await RaiseAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs(false, e)).ConfigureAwait(false);
                throw;
            }

            var connection = _connection = new CancellationTokenSource();
            var stream = _stream;
            IsConnected = true;
            _ = Task.Run(() => ReceiveAsync(stream, connection.Token));
            if (options.KeepAlivePeriod > TimeSpan.Zero)
                _ = Task.Run(() => KeepAliveAsync(options.KeepAlivePeriod, connection.Token));

            await RaiseAsync(ConnectedAsync, new MqttClientConnectedEventArgs(result)).ConfigureAwait(false);
            return result;
        }

        public async Task DisconnectAsync()
        {
            if (!IsConnected)
                return;
            try
            {
                await SendAsync(new byte[] { Disconnect << 4, 0 }).ConfigureAwait(false);
            }
            finally
            {
                Close();
                await RaiseAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs(true, null)).ConfigureAwait(false);
            }
        }

        public async Task<MqttClientSubscribeResult> SubscribeAsync(MqttClientSubscribeOptions options)
        {
            // As MQTTnet: a SUBSCRIBE without topic filters is a protocol violation [MQTT-3.8.3-3].
            if (options.TopicFilters.Count == 0)
                throw new ArgumentException("At least one topic filter must be set.", nameof(options));
            var id = NextPacketId();
            var body = new List<byte>();
            WriteUInt16(body, id);
            if (V5)
                body.Add(0); // no properties
            foreach (var filter in options.TopicFilters)
            {
                WriteString(body, filter.Topic);
                var subscriptionOptions = (int)filter.QualityOfServiceLevel;
                if (V5)
                    subscriptionOptions |= (filter.NoLocal ? 4 : 0) | (filter.RetainAsPublished ? 8 : 0) | (int)filter.RetainHandling << 4;
                body.Add((byte)subscriptionOptions);
            }

            var answer = await RequestAsync(Packet(0x82, body), SubAck, id).ConfigureAwait(false);
            var position = 2;
            if (V5)
                ReadProperties(answer, ref position);
            return new MqttClientSubscribeResult(options.TopicFilters
                .Select((filter, i) => new MqttClientSubscribeResultItem(filter, (MqttClientSubscribeResultCode)answer[position + i]))
                .ToList());
        }

        public Task UnsubscribeAsync(MqttClientUnsubscribeOptions options)
        {
            var id = NextPacketId();
            var body = new List<byte>();
            WriteUInt16(body, id);
            if (V5)
                body.Add(0);
            foreach (var topic in options.TopicFilters)
                WriteString(body, topic);
            return RequestAsync(Packet(0xA2, body), UnsubAck, id);
        }

        public async Task PublishAsync(MqttApplicationMessage applicationMessage)
        {
            var qos = applicationMessage.QualityOfServiceLevel;
            var id = qos == MqttQualityOfServiceLevel.AtMostOnce ? 0 : NextPacketId();
            var body = new List<byte>();
            WriteString(body, applicationMessage.Topic);
            if (id != 0)
                WriteUInt16(body, id);
            if (V5)
                body.Add(0);
            body.AddRange(applicationMessage.Payload.ToArray());
            var packet = Packet((byte)(Publish << 4 | (int)qos << 1 | (applicationMessage.Retain ? 1 : 0)), body);

            switch (qos)
            {
                case MqttQualityOfServiceLevel.AtMostOnce:
                    await SendAsync(packet).ConfigureAwait(false);
                    break;
                case MqttQualityOfServiceLevel.AtLeastOnce:
                    await RequestAsync(packet, PubAck, id).ConfigureAwait(false);
                    break;
                default:
                    await RequestAsync(packet, PubRec, id).ConfigureAwait(false);
                    await RequestAsync(new byte[] { PubRel << 4 | 2, 2, (byte)(id >> 8), (byte)id }, PubComp, id).ConfigureAwait(false);
                    break;
            }
        }

        public void Dispose() => Close();

        private async Task<Stream> OpenAsync(MqttClientOptions options)
        {
            var tls = options.TlsOptions;
            if (options.WebSocketUri != null)
            {
                var socket = new ClientWebSocket();
                _transport = socket;
                socket.Options.AddSubProtocol("mqtt");
                var uri = options.WebSocketUri.Contains("://") ? options.WebSocketUri : (tls.UseTls ? "wss://" : "ws://") + options.WebSocketUri;
                await socket.ConnectAsync(new Uri(uri), CancellationToken.None).ConfigureAwait(false);
                return new WebSocketStream(socket);
            }

            var client = new TcpClient();
            _transport = client;
            await client.ConnectAsync(options.Host, options.Port).ConfigureAwait(false);
            Stream stream = client.GetStream();
            if (!tls.UseTls)
                return stream;
            var ssl = new SslStream(stream, false);
            // Only the host name and SslProtocol of the TLS options are used, with the system's
            // certificate check. MQTTnet also honours its certificate validation handler and
            // untrusted-certificate options.
            await ssl.AuthenticateAsClientAsync(options.Host, null, tls.SslProtocol, false).ConfigureAwait(false);
            return ssl;
        }

        private async Task ReceiveAsync(Stream stream, CancellationToken connection)
        {
            Exception error = null;
            try
            {
                while (true)
                {
                    var (header, body) = await ReadPacketAsync(stream).ConfigureAwait(false);
                    await HandleAsync(header, body).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                error = e;
            }

            // A disconnect by the program has closed the connection already.
            if (connection.IsCancellationRequested)
                return;
            Close();
            await RaiseAsync(DisconnectedAsync, new MqttClientDisconnectedEventArgs(true, error)).ConfigureAwait(false);
        }

        private async Task HandleAsync(byte header, byte[] body)
        {
            var type = header >> 4;
            switch (type)
            {
                case Publish:
                    await ReceivePublishAsync(header, body).ConfigureAwait(false);
                    break;
                case PubRel: // second half of a QoS 2 message received
                    await SendAsync(new byte[] { PubComp << 4, 2, body[0], body[1] }).ConfigureAwait(false);
                    break;
                case PubAck:
                case PubRec:
                case PubComp:
                case SubAck:
                case UnsubAck:
                    if (_awaited.TryRemove(type << 16 | ReadUInt16(body, 0), out var answer))
                        answer.TrySetResult(body);
                    break;
                case Disconnect:
                    throw new IOException("The broker closed the connection.");
            }
        }

        private async Task ReceivePublishAsync(byte header, byte[] body)
        {
            var qos = (MqttQualityOfServiceLevel)(header >> 1 & 3);
            var position = 0;
            var topic = ReadString(body, ref position);
            var id = 0;
            if (qos != MqttQualityOfServiceLevel.AtMostOnce)
            {
                id = ReadUInt16(body, position);
                position += 2;
            }
            if (V5)
                ReadProperties(body, ref position);

            var message = new MqttApplicationMessage
            {
                Topic = topic,
                Payload = new ReadOnlySequence<byte>(body, position, body.Length - position),
                QualityOfServiceLevel = qos,
                Retain = (header & 1) == 1
            };
            try
            {
                await RaiseAsync(ApplicationMessageReceivedAsync, new MqttApplicationMessageReceivedEventArgs(Options.ClientId, message)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // As MQTTnet does: a failing handler is logged and the message still acknowledged.
                Debug.WriteLine($"Error while handling application message: {e}");
            }

            if (qos == MqttQualityOfServiceLevel.AtLeastOnce)
                await SendAsync(new byte[] { PubAck << 4, 2, (byte)(id >> 8), (byte)id }).ConfigureAwait(false);
            else if (qos == MqttQualityOfServiceLevel.ExactlyOnce)
                await SendAsync(new byte[] { PubRec << 4, 2, (byte)(id >> 8), (byte)id }).ConfigureAwait(false);
        }

        private async Task KeepAliveAsync(TimeSpan period, CancellationToken connection)
        {
            try
            {
                while (true)
                {
                    await Task.Delay(period, connection).ConfigureAwait(false);
                    // The PINGRESP is not awaited here, so a broker that stops answering goes
                    // unnoticed. MQTTnet ends the connection when a ping goes unanswered.
                    await SendAsync(new byte[] { 0xC0, 0 }).ConfigureAwait(false); // PINGREQ
                }
            }
            catch (Exception)
            {
                // Ended by a disconnect; a lost connection is noticed by the receive loop.
            }
        }

        private async Task<byte[]> RequestAsync(byte[] packet, int answerType, int id)
        {
            var key = answerType << 16 | id;
            var answer = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            _awaited[key] = answer;
            await SendAsync(packet).ConfigureAwait(false);
            if (await Task.WhenAny(answer.Task, Task.Delay(Options.Timeout)).ConfigureAwait(false) != answer.Task)
            {
                _awaited.TryRemove(key, out _);
                throw new TimeoutException("The broker did not answer in time.");
            }
            return await answer.Task.ConfigureAwait(false);
        }

        private async Task SendAsync(byte[] packet)
        {
            // Sending while not connected throws InvalidOperationException here, where MQTTnet
            // throws MqttClientNotConnectedException.
            var stream = _stream ?? throw new InvalidOperationException("The MQTT client is not connected.");
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(packet, 0, packet.Length).ConfigureAwait(false);
                await stream.FlushAsync().ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void Close()
        {
            IsConnected = false;
            _connection?.Cancel();
            _stream?.Dispose();
            _transport?.Dispose();
            _stream = null;
            _transport = null;
            foreach (var key in _awaited.Keys)
                if (_awaited.TryRemove(key, out var answer))
                    answer.TrySetException(new IOException("The connection to the broker was closed."));
        }

        private static async Task RaiseAsync<T>(Func<T, Task> handlers, T args)
        {
            if (handlers == null)
                return;
            foreach (Func<T, Task> handler in handlers.GetInvocationList())
                await handler(args).ConfigureAwait(false);
        }

        private int NextPacketId() => Interlocked.Increment(ref _packetId) % 0xFFFF + 1;

        private static byte[] EncodeConnect(MqttClientOptions options)
        {
            var body = new List<byte>();
            WriteString(body, options.ProtocolVersion == MqttProtocolVersion.V310 ? "MQIsdp" : "MQTT");
            body.Add((byte)options.ProtocolVersion);
            var flags = options.CleanSession ? 0x02 : 0;
            if (options.UserName != null)
                flags |= 0x80;
            if (options.Password != null)
                flags |= 0x40;
            body.Add((byte)flags);
            WriteUInt16(body, (int)options.KeepAlivePeriod.TotalSeconds);
            if (options.ProtocolVersion == MqttProtocolVersion.V500)
            {
                // MQTT 5 asks for problem information unless told not to, for response information
                // only when told to.
                var properties = new List<byte>();
                if (!options.RequestProblemInformation)
                    properties.AddRange(new byte[] { 0x17, 0 });
                if (options.RequestResponseInformation)
                    properties.AddRange(new byte[] { 0x19, 1 });
                WriteVariableInt(body, properties.Count);
                body.AddRange(properties);
            }
            WriteString(body, options.ClientId);
            if (options.UserName != null)
                WriteString(body, options.UserName);
            if (options.Password != null)
                WriteString(body, options.Password);
            return Packet(0x10, body);
        }

        private MqttClientConnectResult ReadConnAck(byte[] body)
        {
            var result = new MqttClientConnectResult { IsSessionPresent = (body[0] & 1) == 1 };
            if (!V5)
            {
                result.ResultCode = body[1] < V3ReturnCodes.Length ? V3ReturnCodes[body[1]] : MqttClientConnectResultCode.UnspecifiedError;
                return result;
            }
            result.ResultCode = (MqttClientConnectResultCode)body[1];
            var position = 2;
            // Only the reason string is taken from the CONNACK properties here. MQTTnet also fills
            // in values such as the assigned client identifier and the maximum packet size.
            if (body.Length > position)
                result.ReasonString = ReadProperties(body, ref position);
            return result;
        }

        /// <summary>Reads past an MQTT 5 property block; returns its reason string (0x1F), if any.</summary>
        private static string ReadProperties(byte[] body, ref int position)
        {
            var end = ReadVariableInt(body, ref position);
            end += position;
            string reasonString = null;
            while (position < end)
            {
                switch (body[position++])
                {
                    case 0x1F:
                        reasonString = ReadString(body, ref position);
                        break;
                    case 0x01: case 0x17: case 0x19: case 0x24: case 0x25: case 0x28: case 0x29: case 0x2A:
                        position += 1;
                        break;
                    case 0x13: case 0x21: case 0x22: case 0x23:
                        position += 2;
                        break;
                    case 0x02: case 0x11: case 0x18: case 0x27:
                        position += 4;
                        break;
                    case 0x0B:
                        ReadVariableInt(body, ref position);
                        break;
                    case 0x26: // user property: two strings
                        ReadString(body, ref position);
                        ReadString(body, ref position);
                        break;
                    default: // the other properties are strings or binary data, both length first
                        ReadString(body, ref position);
                        break;
                }
            }
            return reasonString;
        }

        private static async Task<(byte header, byte[] body)> ReadPacketAsync(Stream stream)
        {
            var header = (await ReadBytesAsync(stream, 1).ConfigureAwait(false))[0];
            int length = 0, shift = 0, digit;
            do
            {
                digit = (await ReadBytesAsync(stream, 1).ConfigureAwait(false))[0];
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            return (header, await ReadBytesAsync(stream, length).ConfigureAwait(false));
        }

        private static async Task<byte[]> ReadBytesAsync(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = await stream.ReadAsync(buffer, read, count - read).ConfigureAwait(false);
                if (n == 0)
                    throw new EndOfStreamException("The broker closed the connection.");
                read += n;
            }
            return buffer;
        }

        private static byte[] Packet(byte header, List<byte> body)
        {
            var packet = new List<byte> { header };
            WriteVariableInt(packet, body.Count);
            packet.AddRange(body);
            return packet.ToArray();
        }

        private static void WriteUInt16(List<byte> buffer, int value)
        {
            buffer.Add((byte)(value >> 8));
            buffer.Add((byte)value);
        }

        private static void WriteString(List<byte> buffer, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt16(buffer, bytes.Length);
            buffer.AddRange(bytes);
        }

        private static void WriteVariableInt(List<byte> buffer, int value)
        {
            do
            {
                var digit = value % 128;
                value /= 128;
                buffer.Add((byte)(value > 0 ? digit | 0x80 : digit));
            } while (value > 0);
        }

        private static int ReadUInt16(byte[] body, int position) => body[position] << 8 | body[position + 1];

        private static string ReadString(byte[] body, ref int position)
        {
            var length = ReadUInt16(body, position);
            var value = Encoding.UTF8.GetString(body, position + 2, length);
            position += 2 + length;
            return value;
        }

        private static int ReadVariableInt(byte[] body, ref int position)
        {
            int value = 0, shift = 0, digit;
            do
            {
                digit = body[position++];
                value |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            return value;
        }
    }

    /// <summary>MQTT over a WebSocket: each packet goes as binary frames.</summary>
    internal sealed class WebSocketStream : Stream
    {
        private readonly ClientWebSocket _socket;

        public WebSocketStream(ClientWebSocket socket) => _socket = socket;

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, count), cancellationToken).ConfigureAwait(false);
            return result.MessageType == WebSocketMessageType.Close ? 0 : result.Count;
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            => _socket.SendAsync(new ArraySegment<byte>(buffer, offset, count), WebSocketMessageType.Binary, true, cancellationToken);

        public override int Read(byte[] buffer, int offset, int count) => ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
        public override void Write(byte[] buffer, int offset, int count) => WriteAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _socket.Dispose();
            base.Dispose(disposing);
        }
    }
}
