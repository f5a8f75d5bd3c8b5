/*
 * Emulates a Zapsi device's HTTP log files: it opens an HttpListener on the device's four log URLs
 * and answers each request with generated analog or digital readings followed by a timestamp. The
 * pin sets are filled from the device's readers before listening, and the generators read them to
 * decide which positions carry simulated values. Readings are regenerated at most once per
 * sampling interval per file; requests in between get the cached reading with a fresh timestamp.
 * The request loop has no exit, so the command ends through an exception or Environment.Exit.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Utils;
using System.Globalization;
using System.Net;
using System.Text;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators;

public class RunZapsiSimulatorCommand : BaseSimulationForDeviceCommand
{
    /// <summary>
    /// Day, month, hour, minute and second are unpadded, milliseconds always have three digits, and
    /// a ';' separates date from time.
    /// </summary>
    public const string DATETIME_FORMAT = "d.M.yyyy;H:m:s.fff";

    public override string Description => "Run Zapsi simulator.";

    /// <summary>
    /// Maps each started listener to its file names keyed 1 to 4: analog, digital, RS232 and UI
    /// value; the request loop matches URLs against these keys.
    /// </summary>
    private readonly Dictionary<HttpListener, Dictionary<int, string>> listenerDict = [];

    /// <summary>
    /// Pin numbers are 1-based; the generators only report analog pins 1 to 6 and digital pins 1 to
    /// 8, so other pins are ignored.
    /// </summary>
    private readonly HashSet<int> DigitalPins = [];
    private readonly HashSet<int> AnalogPins = [];

    public RunZapsiSimulatorCommand() { }

    /// <summary>
    /// Serves requests one at a time; the cached messages and their timestamps are locals, so they
    /// start empty for each listener. URLs for the RS232 or UI value files, or matching no file,
    /// get an empty body.
    /// </summary>
    private async Task HandleIncomingConnections(HttpListener listener)
    {
        var lastTimeAnalog = DateTime.MinValue;
        string? analogMessage = null;
        var lastTimeDigital = DateTime.MinValue;
        string? digitalMessage = null;
        HttpListenerResponse? response = null;

        while (true)
        {
            var context = await listener.GetContextAsync();
            var request = context.Request;
            response = context.Response;

            byte[] data = [];

            // Matches by case-insensitive suffix of the full URL, so a query string or trailing
            // slash after the file name falls through to the empty response.
            if (request.Url.ToString().ToUpperInvariant().EndsWith(listenerDict[listener][1], StringComparison.InvariantCultureIgnoreCase))
            {
                var diff = DateTimeProvider.Now.Subtract(lastTimeAnalog);
                // With lastTimeAnalog at DateTime.MinValue the first request always regenerates;
                // afterwards, with a 1000 ms sampling rate, a request 400 ms later reuses the
                // cached message.
                if (diff.TotalMilliseconds > SamplingRateMilliseconds)
                {
                    analogMessage = GenerateAnalogMessage();
                    lastTimeAnalog = DateTimeProvider.Now;
                }

                // The timestamp is appended on every request, so a cached reading still carries
                // the current time.
                var out_message = analogMessage + DateTime.Now.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture);
                data = Encoding.ASCII.GetBytes(out_message);
            }
            else if (request.Url.ToString().ToUpperInvariant().EndsWith(listenerDict[listener][2], StringComparison.InvariantCultureIgnoreCase))
            {
                // Digital keeps its own cache and time, so analog and digital requests do not
                // refresh each other.
                var diff = DateTimeProvider.Now.Subtract(lastTimeDigital);
                if (diff.TotalMilliseconds > SamplingRateMilliseconds)
                {
                    digitalMessage = GenerateDigitalMessage();
                    lastTimeDigital = DateTimeProvider.Now;
                }

                var out_message = digitalMessage + DateTime.Now.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture);
                data = Encoding.ASCII.GetBytes(out_message);
            }
            else if (request.Url.ToString().ToUpperInvariant().EndsWith(listenerDict[listener][3], StringComparison.InvariantCultureIgnoreCase))
            { //RS232
            }
            else if (request.Url.ToString().ToUpperInvariant().EndsWith(listenerDict[listener][4], StringComparison.InvariantCultureIgnoreCase))
            { // UIvalue
            }

            response.ContentType = "text/html";
            response.ContentEncoding = Encoding.UTF8;
            // Length comes from the byte count, 0 for the empty responses, which are still written
            // and closed.
            response.ContentLength64 = data.LongLength;
            await response.OutputStream.WriteAsync(data.AsMemory(0, data.Length));
            response.Close();
            response = null;
        }
    }

    protected override async Task ExecuteAsync(DataSource dataSource, CancellationToken cancellationToken = default)
    {
        try
        {
            Application.WriteEmptyLine();
            Application.WriteInfoLine($"Device: {dataSource}");
            Application.WriteEmptyLine();
            // Any data source that is not a ZapsiDevice throws InvalidCastException here, which
            // the catch logs.
            AnalyzePinNumberOfSignalsForSimulation((ZapsiDevice)dataSource);

            var device = (ZapsiDevice)dataSource;
            var listener = new HttpListener();
            // HttpListener requires each prefix to end in '/'; Start throws if a prefix is already
            // in use.
            listener.Prefixes.Add(device.DeviceUrl + "/log/" + device.AnalogDataFile + "/");
            listener.Prefixes.Add(device.DeviceUrl + "/log/" + device.DigitalDataFile + "/");
            listener.Prefixes.Add(device.DeviceUrl + "/log/" + device.RS232DataFile + "/");
            listener.Prefixes.Add(device.DeviceUrl + "/log/" + device.UIValueDataFile + "/");
            listener.Start();
            // Registering the file names under this listener lets HandleIncomingConnections
            // resolve keys 1 to 4 for it.
            listenerDict.Add(listener, []);
            listenerDict[listener].Add(1, device.AnalogDataFile);
            listenerDict[listener].Add(2, device.DigitalDataFile);
            listenerDict[listener].Add(3, device.RS232DataFile);
            listenerDict[listener].Add(4, device.UIValueDataFile);

            foreach (var item in listener.Prefixes.ToArray())
            {
                // Pins are listed only when the prefix contains the literal names analog.txt or
                // digital.txt.
                if (item.Contains("analog.txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    Application.WriteInfoLine($"Listening for connections (pins: {string.Join(",", AnalogPins)}) on {item}");
                }
                else if (item.Contains("digital.txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    Application.WriteInfoLine($"Listening for connections (pins: {string.Join(",", DigitalPins)}) on {item}");
                }
                else
                {
                    Application.WriteInfoLine($"Listening for connections on {item}");
                }
            }

            Application.WriteEmptyLine();
            Application.WriteInfoLine("Press CTRL-C for exit.");

            // Only an exception ends this await; it is then logged by the catch.
            await HandleIncomingConnections(listener);

            listener.Close();
        }
        catch (Exception exception)
        {
            Application.WriteErrorLine($"Device [{dataSource}]" + $" {exception.Message}");
        }

        // Ends the whole process with exit code 0 on both the normal and the error path, instead
        // of returning to the caller.
        Environment.Exit(0);
    }

    /// <summary>
    /// Readers of other data types are skipped, and duplicate pin numbers collapse in the sets.
    /// </summary>
    private void AnalyzePinNumberOfSignalsForSimulation(ZapsiDevice zapsiDevice)
    {
        AnalogPins.Clear();
        DigitalPins.Clear();

        foreach (var item in zapsiDevice.ZapsiReaders.ToArray())
        {
            if (item.DataType == ZapsiDataType.Analog)
            {
                AnalogPins.Add((int)item.PinNumber);
            }
            else if (item.DataType == ZapsiDataType.Digital)
            {
                DigitalPins.Add((int)item.PinNumber);
            }
        }
    }

    /// <summary>
    /// Six ';'-terminated fields for pins 1 to 6; each configured pin gets its own fresh value with
    /// three decimals, others get "0". Analog pins {1,3} with values 2.5 and 7 give
    /// "2.500;0;7.000;0;0;0;".
    /// </summary>
    private string GenerateAnalogMessage()
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < 6; i++)
        {
            if (AnalogPins.Contains(i + 1))
            {
                var value = CreateSignalValue(StartDate, ExpressionEvaluator);
                stringBuilder.Append($"{value.Value.ToString("F3", CultureInfo.InvariantCulture)};");
            }
            else
            {
                stringBuilder.Append("0;");
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Eight fields for pins 1 to 8; a configured pin becomes 1 when its value's magnitude is at
    /// least 0.5, else 0, and unconfigured pins are "x". Values 0.7 and -0.2 on pins 1 and 2 give
    /// "1;0;x;x;x;x;x;x;".
    /// </summary>
    private string GenerateDigitalMessage()
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (var i = 0; i < 8; i++)
        {
            if (DigitalPins.Contains(i + 1))
            {
                double value = CreateSignalValue(StartDate, ExpressionEvaluator).Value; ;
                if (Math.Abs(value) >= 0.5)
                {
                    stringBuilder.Append($"1;");
                }
                else
                {
                    stringBuilder.Append($"0;");
                }
            }
            else
            {
                stringBuilder.Append($"x;");
            }
        }

        return stringBuilder.ToString();
    }
}
