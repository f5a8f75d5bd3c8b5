// Stand-in for the response documents of MTConnect.NET (not served). Written from this project's
// callers only (004 MTConnector.ParseSignalValues reads Streams, the observation lists of a device
// stream, and IsUnavailable/DataItemId/Name/GetValue("Result")/Timestamp of an observation;
// GetProbeAsync hands the probe document on): the MTConnectStreams and MTConnectDevices XML of an
// agent, read element by element.
using System.Globalization;
using System.Xml.Linq;
using MTConnect.Devices;
using MTConnect.Observations;
using MTConnect.Streams;

namespace MTConnect.Observations
{
    /// <summary>One reported value of a data item.</summary>
    public interface IObservation
    {
        string DataItemId { get; }
        string Name { get; }
        DateTime Timestamp { get; }

        /// <summary>True when the agent reports the value as UNAVAILABLE.</summary>
        bool IsUnavailable { get; }

        /// <summary>"Result" gives the reported value; another key gives the attribute of that name.</summary>
        string GetValue(string valueKey);
    }
}

namespace MTConnect.Streams
{
    /// <summary>The observations of one device.</summary>
    public interface IDeviceStream
    {
        string Name { get; }
        string Uuid { get; }
        IEnumerable<IObservation> Observations { get; }
        IEnumerable<IObservation> SampleValues { get; }
        IEnumerable<IObservation> EventValues { get; }
        IEnumerable<IObservation> Conditions { get; }
    }

    /// <summary>An MTConnectStreams document (current or sample).</summary>
    public interface IStreamsResponseDocument
    {
        IEnumerable<IDeviceStream> Streams { get; }
    }
}

namespace MTConnect.Devices
{
    /// <summary>A device described by the probe document.</summary>
    public interface IDevice
    {
        string Id { get; }
        string Name { get; }
        string Uuid { get; }
    }

    /// <summary>An MTConnectDevices document (probe).</summary>
    public interface IDevicesResponseDocument
    {
        IEnumerable<IDevice> Devices { get; }
    }
}

namespace MTConnect
{
    internal static class XmlDocuments
    {
        private static string? Attribute(XElement element, string name) =>
            element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

        private static IEnumerable<XElement> Named(XElement parent, string localName) =>
            parent.Descendants().Where(e => e.Name.LocalName == localName);

        public static IStreamsResponseDocument ReadStreams(XDocument document) =>
            new StreamsDocument(Named(document.Root!, "DeviceStream").Select(ReadDeviceStream).ToList());

        public static IDevicesResponseDocument ReadDevices(XDocument document) =>
            new DevicesDocument(Named(document.Root!, "Device")
                .Select(d => (IDevice)new Device(Attribute(d, "id") ?? string.Empty, Attribute(d, "name") ?? string.Empty, Attribute(d, "uuid") ?? string.Empty))
                .ToList());

        private static IDeviceStream ReadDeviceStream(XElement stream)
        {
            List<IObservation> Category(string container) =>
                Named(stream, container).SelectMany(c => c.Elements()).Select(ReadObservation).ToList();

            var samples = Category("Samples");
            var events = Category("Events");
            var conditions = Category("Condition");
            return new DeviceStream(Attribute(stream, "name") ?? string.Empty, Attribute(stream, "uuid") ?? string.Empty,
                                    samples.Concat(events).Concat(conditions).ToList(), samples, events, conditions);
        }

        private static IObservation ReadObservation(XElement element)
        {
            var timestamp = DateTime.TryParse(Attribute(element, "timestamp"), CultureInfo.InvariantCulture,
                                              DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var parsed)
                ? parsed
                : default;
            return new Observation(element, timestamp);
        }

        private sealed record StreamsDocument(IEnumerable<IDeviceStream> Streams) : IStreamsResponseDocument;

        private sealed record DevicesDocument(IEnumerable<IDevice> Devices) : IDevicesResponseDocument;

        private sealed record Device(string Id, string Name, string Uuid) : IDevice;

        private sealed record DeviceStream(string Name, string Uuid, IEnumerable<IObservation> Observations,
                                           IEnumerable<IObservation> SampleValues, IEnumerable<IObservation> EventValues,
                                           IEnumerable<IObservation> Conditions) : IDeviceStream;

        private sealed class Observation(XElement element, DateTime timestamp) : IObservation
        {
            public string DataItemId => Attribute(element, "dataItemId") ?? string.Empty;
            public string Name => Attribute(element, "name") ?? string.Empty;
            public DateTime Timestamp => timestamp;

            // A condition reports its state by the element name (Unavailable, Normal, Warning, Fault).
            public bool IsUnavailable => element.Name.LocalName == "Unavailable" || element.Value.Trim() == "UNAVAILABLE";

            public string GetValue(string valueKey) =>
                valueKey == "Result" ? element.Value : Attribute(element, valueKey)!;
        }
    }
}
