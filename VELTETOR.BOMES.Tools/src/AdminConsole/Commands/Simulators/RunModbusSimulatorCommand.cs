/*
 * Simulates a Modbus device by writing generated values into the address that a ModbusReader node
 * reads. In each step, called repeatedly by the node base class, it connects to the reader's
 * device and computes one value from the shared expression. It writes that value as a coil or a
 * holding register value, depending on the reader's IO type, logs it, and then waits for the
 * sampling interval.
 */
using VELTETOR.BOMES.Interoperability.BomesConnector.Modbus;
using System;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators
{
    public class RunModbusSimulatorCommand: BaseSimulationForProcessingNodeCommand
    {
        public sealed override string Description => "Run Modbus simulator.";

        protected override async Task ExecuteAsync(ProcessingNode node, System.Threading.CancellationToken cancellationToken = default)
        {
            // Any failure in a step is logged with the signal identifier and swallowed, so the
            // loop keeps running and still waits before the next step. This includes a non-Modbus
            // node and an unsupported IO type.
            try
            {
                if (node is ModbusReader modbusReader)
                {
                    ModbusDevice modbusDevice = modbusReader.ModbusDevice;
                    using (ModbusConnector connector = new ModbusConnector(modbusDevice.ToDeviceParameters()))
                    {
                        // Each call opens a new connector, connects it and produces one value.
                        connector.Connect();
                        GeneratedSignalValue generatedValue = CreateSignalValue(this.StartDate, this.ExpressionEvaluator);

                        switch (modbusReader.ModbusIOType)
                        {
                            case ModbusIOType.Coil:
                                base.Application.WriteInfoLine($"{GetMessageHeader(modbusDevice, modbusReader)} = {generatedValue.Value}");
                                // Convert.ToBoolean gives true for any nonzero value: 0.84 writes
                                // true and 0.0 writes false.
                                bool value = Convert.ToBoolean(generatedValue.Value);
                                connector.WriteValueToCoilRegister(modbusReader.UnitIdentifier, modbusReader.StartAddress, value);
                                break;
                            case ModbusIOType.Register:
                                // The log shows three decimals, so 0.8414709 appears as 0.841,
                                // while the full value is written using the reader's data type.
                                base.Application.WriteInfoLine(GetMessageHeader(modbusDevice, modbusReader) + " = " + generatedValue.Value.ToString("F3"));
                                connector.WriteValueToHoldingRegister(modbusReader.ModbusDataType,
                                                                      modbusReader.UnitIdentifier,
                                                                      modbusReader.StartAddress,
                                                                      generatedValue.Value);
                                break;
                            default:
                                throw new NotSupportedException(modbusReader.ModbusIOType.ToString());
                        }
                    }
                }
                else
                    throw new InvalidOperationException($"Signal [{this.SignalIdentifier}] has other protocol then Modbus or has not supported IP device connector!");
            }
            catch (Exception ex)
            {
                base.Application.WriteErrorLine($"Signal [{this.SignalIdentifier}]" +
                                                 $" {ex.Message}");
            }

            // This sits outside the try, so a cancellation during the wait raises a
            // TaskCanceledException that leaves the step instead of being logged.
            await Task.Delay(this.SamplingRateMilliseconds, cancellationToken);
        }

        /// <summary>
        /// Builds the bracketed prefix of each log line from the device's host and port and the
        /// reader's unit, address and IO type.
        /// </summary>
        private string GetMessageHeader(ModbusDevice modbusDevice, ModbusReader reader)
        {
            return $"[Host:{modbusDevice.Host}," +
                            $" Port:{modbusDevice.Port}," +
                            $" UnitIdentified:{reader.UnitIdentifier}," +
                            $" ADDR:{reader.StartAddress}," +
                            $" Signal:{this.SignalIdentifier}," +
                            $" SignalType:{reader.ModbusIOType}]";
        }
    }
}
