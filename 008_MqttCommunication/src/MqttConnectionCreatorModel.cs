/*
 * Wraps a connection settings model for an editing view and supplies the choice lists for protocol
 * version, TLS version and transport, each pairing a display text with the value to store. The
 * three constructors differ only in where the settings model comes from: a new one without a
 * repository, a new one bound to a repository, or an existing one.
 */
using MqttCommunication.Interface;
using MqttCommunication.Types;
using MQTTnet.Formatter;
using System.Collections.Generic;
using System.Security.Authentication;
using GalaSoft.MvvmLight;

namespace MqttCommunication
{
    public class MqttConnectionCreatorModel : ObservableObject
    {
        public MqttConnectionCreatorModel()
        {
            ConnectionControlModel = new MqttConnectionControlModel();
        }

        public MqttConnectionCreatorModel(IMqttRepository repo)
        {
            ConnectionControlModel = new MqttConnectionControlModel(repo);
        }

        public MqttConnectionCreatorModel(MqttConnectionControlModel connectionControl)
        {
            ConnectionControlModel = connectionControl;
        }


        public MqttConnectionControlModel ConnectionControlModel { get; set; }

        /// <summary>
        /// Each get builds a new list, so match the current setting by Value rather than by list
        /// item.
        /// </summary>
        public List<ProtocolVersionModel> ProtocolVersions => new List<ProtocolVersionModel>
        {
            new ProtocolVersionModel("3.1.0", MqttProtocolVersion.V310),
            new ProtocolVersionModel("3.1.1", MqttProtocolVersion.V311),
            new ProtocolVersionModel("5.0.0", MqttProtocolVersion.V500)
        };

        /// <summary>
        /// Four choices only, from "no TLS" (SslProtocols.None) up to TLS 1.2.
        /// </summary>
        public List<TlsVersionModel> TlsVersions => new List<TlsVersionModel>
        {
            new TlsVersionModel("no TLS", SslProtocols.None),
            new TlsVersionModel("TLS 1.0", SslProtocols.Tls),
            new TlsVersionModel("TLS 1.1", SslProtocols.Tls11),
            new TlsVersionModel("TLS 1.2", SslProtocols.Tls12),
        };

        public List<TransportModel> Transports => new List<TransportModel>
        {
            new TransportModel("TCP", Transport.TCP),
            new TransportModel("WebSocket", Transport.WebSocket),
        };
    }
}
