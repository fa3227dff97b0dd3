/*
 * Serializes objects to XML strings, and loads one of three XML document types from a file into
 * shared static properties. Decode calls Reset first, so after each call at most one of
 * TransmissionInfo, SingleStart and PcToInstrument is set, chosen by the CymemexState passed in.
 * TransmissionId then reads whichever one is set. Reading a file parses it twice: once to find the
 * encoding named in its XML declaration, then again with a reader in that encoding. Errors appear
 * as message boxes rather than as exceptions.
 */
using Protocol;
using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace VelvaNix.Helper
{
    public static class CymemexEncoding
    {
        internal static string Encode<T>(T xmlObj)
        {
            // StringWriter reports UTF-16 by default, and XmlSerializer writes that into the
            // declaration; overriding Encoding makes the string declare utf-8 instead.
            using (var stringWriter = new Utf8StringWriter())
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stringWriter, xmlObj);
                return stringWriter.ToString();
            }
        }

        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
        public static TransmissionInfoType TransmissionInfo { get; private set; }
        public static SingleStartType SingleStart { get; private set; }
        public static PcToInstrumentType PcToInstrument { get; private set; }
        /// <summary>
        /// Checks the three documents in this order and falls back to "---" when Decode has loaded
        /// none of them.
        /// </summary>
        public static string TransmissionId
        {
            get
            {
                if (TransmissionInfo != null) return TransmissionInfo.TransmissionId;
                if (SingleStart != null) return SingleStart.TransmissionId;
                if (PcToInstrument != null) return PcToInstrument.TransmissionId;
                return "---";
            }
        }

        public static void Decode(string filename, CymemexState state)
        {
            try
            {
                Reset();
                FileInfo fileInfo = new FileInfo(filename);
                // A missing file shows no message; all three properties simply stay null after
                // Reset.
                if (fileInfo.Exists)
                {
                    switch (state)
                    {
                        case CymemexState.PcToInstrument:
                            PcToInstrument = Serialize<PcToInstrumentType>(filename);
                            break;
                        case CymemexState.SingleStart:
                            SingleStart = Serialize<SingleStartType>(filename);
                            break;
                        case CymemexState.InstrumentToPc:
                            TransmissionInfo = Serialize<TransmissionInfoType>(filename);
                            break;
                        default:
                            MessageBox.Show("Keine passende Datei", "Datenimport");
                            break;
                    }
                }

            }
            catch (System.Exception e)
            {
                // Any read, encoding or deserialization exception ends here, including one for a
                // declared encoding name that .NET does not know. All three properties stay null,
                // since assignment happens only after deserialization returns.
                MessageBox.Show(e.Message, "Datenimport");
            }
        }

        public static void Reset()
        {
            TransmissionInfo = null;
            PcToInstrument = null;
            SingleStart = null;
        }

        private static T Serialize<T>(string filename)
        {
            // The file is opened with the encoding its own declaration names, for example
            // encoding="ISO-8859-1" selects Encoding.GetEncoding("ISO-8859-1"). DTDs are ignored
            // and no resolver is used.
            using (StreamReader sr = new StreamReader(filename, GetEncoding(filename)))
            using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            }
        }

        private static Encoding GetEncoding(string filename) => Encoding.GetEncoding(GetEncodingName(filename));

        private static string GetEncodingName(string filename)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.Load(filename);
            return GetEncodingName(doc);
        }

        private static string GetEncodingName(XmlDocument xml)
        {
            // Falls back to utf-8 when the first node is not an XML declaration, for example a
            // file that starts directly with its root element.
            string encoding = xml?.FirstChild?.NodeType switch
            {
                XmlNodeType.XmlDeclaration => GetXmlEncoding(xml),
                _ => "utf-8",
            };
            return encoding;
        }

        private static string GetXmlEncoding(XmlDocument xml)
        {
            XmlDeclaration xmldecl = xml?.FirstChild as XmlDeclaration;
            return xmldecl != null && !string.IsNullOrEmpty(xmldecl.Encoding) ? xmldecl.Encoding : "utf-8";
        }
    }
}
