/*
 * Runs one simulation step for a Snap7 node: it computes a signal value, encodes it as a 4-byte S7
 * REAL and writes it into the node's data block on the PLC, then waits one sampling interval.
 * Failures from the type check, the connection or the write are logged, not rethrown, so the wait
 * still happens.
 */
using VELTETOR.BOMES.Interoperability.BomesConnector.Snap7;
using VELTETOR.BOMES.Persistent;
using Sharp7;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators;

public class RunSnap7SimulatorCommand : BaseSimulationForProcessingNodeCommand
{
    public override string Description => "Run Snap7 simulator.";

    public RunSnap7SimulatorCommand() { }

    protected override async Task ExecuteAsync(ProcessingNode node, CancellationToken cancellationToken = default)
    {
        try
        {
            // Any node other than a Snap7Reader is rejected here; the throw lands in the catch
            // below, which only logs it.
            if (node is Snap7Reader snap7Reader == false)
            {
                throw new InvalidOperationException(
                    $"Signal [" +
                    $"{SignalIdentifier}" +
                    $"] has other protocol then Snap7 or has not supported IP device connector!");
            }

            using var plcConnector = new S7Connector(snap7Reader.Snap7Device.ToDeviceParameters());
            var value = CreateSignalValue(StartDate, ExpressionEvaluator);
            // An S7 REAL is a 32-bit float, so the value is narrowed; for example 12.3456789 is
            // written as about 12.345679.
            var data = new byte[4];
            S7.SetRealAt(data, 0, Convert.ToSingle(value.Value));
            Application.WriteInfoLine($"[{GetMessageHeader(snap7Reader.Snap7Device, snap7Reader)} = {value.Value:F3}");
            // Writes exactly the 4 encoded bytes starting at StartByte of block DBNumber.
            plcConnector.Write(snap7Reader.DBNumber, snap7Reader.StartByte, (uint)data.Length, data);
        }
        catch (Exception exception)
        {
            Application.WriteErrorLine($"ProcessingNode [{SignalIdentifier}]" + $" {exception.Message}");
        }

        // Kept outside the try so a failed step still waits the full interval; a cancelled token
        // makes the delay throw.
        await Task.Delay(SamplingRateMilliseconds, cancellationToken);
    }

    private string GetMessageHeader(Snap7Device snap7Device, Snap7Reader reader)
    {
        return
            $"[Host:{snap7Device.Host}," +
            $" Rack:{snap7Device.Rack}," +
            $" Slot:{snap7Device.Slot}," +
            $" DBNumber:{reader.DBNumber}, StartByte:{reader.StartByte}," +
            $" FieldType:{reader.Snap7FieldType}," +
            $" Signal:{SignalIdentifier}]";
    }
}
