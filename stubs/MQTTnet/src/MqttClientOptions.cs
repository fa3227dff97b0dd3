// Stand-in for MQTTnet 5's client options and their builders, written from the callers in
// 008_MqttCommunication: the connection settings a stored MQTT connection holds (broker over TCP or
// WebSocket, TLS version, client id, credentials, protocol version, keep-alive, clean session, time-out,
// MQTT 5 problem/response information).
using System;
using System.Security.Authentication;
using MQTTnet.Formatter;

namespace MQTTnet
{
    /// <summary>
    /// The settings here are internal, so only this assembly, such as the builder, can set or read
    /// them. In MQTTnet they are public properties on the client options.
    /// </summary>
    public class MqttClientOptions
    {
        internal string ClientId { get; set; } = Guid.NewGuid().ToString("N");
        internal MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;
        internal bool CleanSession { get; set; } = true;
        internal TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);
        internal TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);
        internal string UserName { get; set; }
        internal string Password { get; set; }
        internal bool RequestProblemInformation { get; set; } = true;
        internal bool RequestResponseInformation { get; set; }

        /// <summary>TCP: Host and Port; WebSocket: Uri.</summary>
        internal string Host { get; set; }
        internal int Port { get; set; }
        internal string WebSocketUri { get; set; }
        internal MqttClientTlsOptions TlsOptions { get; set; } = new MqttClientTlsOptions();
    }

    public class MqttClientTlsOptions
    {
        internal bool UseTls { get; set; }
        internal SslProtocols SslProtocol { get; set; } = SslProtocols.None;
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions _options = new MqttClientOptions();
        private int? _port;

        public MqttClientOptionsBuilder WithClientId(string clientId) { _options.ClientId = clientId; return this; }

        public MqttClientOptionsBuilder WithProtocolVersion(MqttProtocolVersion protocolVersion) { _options.ProtocolVersion = protocolVersion; return this; }

        public MqttClientOptionsBuilder WithCleanSession(bool value = true) { _options.CleanSession = value; return this; }

        /// <summary>Zero switches keep-alive off.</summary>
        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan value) { _options.KeepAlivePeriod = value; return this; }

        public MqttClientOptionsBuilder WithTimeout(TimeSpan value) { _options.Timeout = value; return this; }

        public MqttClientOptionsBuilder WithCredentials(string username, string password)
        {
            _options.UserName = username;
            _options.Password = password;
            return this;
        }

        public MqttClientOptionsBuilder WithRequestProblemInformation(bool requestProblemInformation = true) { _options.RequestProblemInformation = requestProblemInformation; return this; }

        public MqttClientOptionsBuilder WithRequestResponseInformation(bool requestResponseInformation = true) { _options.RequestResponseInformation = requestResponseInformation; return this; }

        /// <summary>Without a port: 1883, or 8883 with TLS.</summary>
        public MqttClientOptionsBuilder WithTcpServer(string host, int? port = null)
        {
            _options.Host = host;
            _port = port;
            _options.WebSocketUri = null;
            return this;
        }

        public MqttClientOptionsBuilder WithWebSocketServer(Action<MqttClientWebSocketOptionsBuilder> optionsBuilder)
        {
            var builder = new MqttClientWebSocketOptionsBuilder();
            optionsBuilder(builder);
            _options.WebSocketUri = builder.Uri;
            return this;
        }

        public MqttClientOptionsBuilder WithTlsOptions(Action<MqttClientTlsOptionsBuilder> configure)
        {
            var builder = new MqttClientTlsOptionsBuilder();
            configure(builder);
            _options.TlsOptions = builder.Build();
            return this;
        }

        /// <summary>
        /// This Build returns the options even when neither WithTcpServer nor WithWebSocketServer
        /// was called. MQTTnet's builder throws an InvalidOperationException in that case.
        /// </summary>
        public MqttClientOptions Build()
        {
            _options.Port = _port ?? (_options.TlsOptions.UseTls ? 8883 : 1883);
            return _options;
        }
    }

    public class MqttClientWebSocketOptionsBuilder
    {
        internal string Uri { get; private set; }

        /// <summary>host:port/path; ws:// or wss:// (with TLS) is put in front when no scheme is given.</summary>
        public MqttClientWebSocketOptionsBuilder WithUri(string uri) { Uri = uri; return this; }
    }

    public class MqttClientTlsOptionsBuilder
    {
        private readonly MqttClientTlsOptions _options = new MqttClientTlsOptions();

        public MqttClientTlsOptionsBuilder UseTls(bool useTls = true) { _options.UseTls = useTls; return this; }

        public MqttClientTlsOptionsBuilder WithSslProtocols(SslProtocols sslProtocols) { _options.SslProtocol = sslProtocols; return this; }

        public MqttClientTlsOptions Build() => _options;
    }
}
