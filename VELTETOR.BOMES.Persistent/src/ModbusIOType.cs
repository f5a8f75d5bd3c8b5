namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Modbus object a reader reads. Coil and DigitalInputs read like DigitalInput, Register like HoldingRegister.
/// </summary>
public enum ModbusIOType : byte
{
    DigitalInput = 0,
    DigitalInputs = DigitalInput,
    Coil = DigitalInput,
    AnalogInput = 1,
    HoldingRegister = 2,
    Register = HoldingRegister,
}
