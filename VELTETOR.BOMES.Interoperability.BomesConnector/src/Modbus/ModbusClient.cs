using VELTETOR.BOMES.Exceptions;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using FluentModbus;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Modbus
{
    /// <summary>
    /// Модбус клиенты за TCP-връзка.
    /// </summary>
    public class ModbusClient: ModbusTcpClient
    {
        /// <summary>
        /// IP адрес.
        /// </summary>
        public IPAddress IPAddress { get; }

        /// <summary>
        /// Порт адрес.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// Реда на байтовете.
        /// </summary>
        public ModbusEndianness ModbusEndianness{ get; }

        /// <summary>
        /// Инициализация на екземпляр на обекта.
        /// </summary>
        /// <param name="ipAdress">IP адрес.</param>
        /// <param name="port">Port.</param>
        /// <param name="modbusEndianness">Ред на байтов</param>
        public ModbusClient(IPAddress ipAdress, int port, ModbusEndianness modbusEndianness)
        {
            this.IPAddress = ipAdress;
            this.Port = port;
            this.ModbusEndianness = modbusEndianness;

            // Every network timeout is 5 seconds, so 5000 ms is assigned to connect, read and
            // write alike; the library takes milliseconds as an int.
            var timeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;
            this.ConnectTimeout = timeout;
            this.ReadTimeout = timeout;
            this.WriteTimeout = timeout;
        }

        /// <summary>
        /// Четене на стойност от дигитален вход.
        /// </summary>
        /// <param name="unitIdentified">Идентификатор на устройство до което е включен модула.</param>
        /// <param name="startAddress">Начална адреса на модула.</param>
        /// <returns></returns>
        /// <exception cref="VELTETORException"></exception>
        public async Task<bool> ReadValueFromDigitalInputAsync(int unitIdentified, int startAddress)
        {
            // Starts as an empty buffer so it is definitely assigned after the try block; the
            // catch always throws, so it is never indexed while empty.
            var inputsSpans = default(Memory<byte>);

            try
            {
                inputsSpans = await this.ReadDiscreteInputsAsync(unitIdentified, startAddress, 1);
            }
            catch (Exception ex)
            {
                // Any library or socket failure is wrapped with the device endpoint and the input
                // address, so callers handle a single exception type.
                throw new DeviceCommunicationException(
                      $"Unable to read digital input [{startAddress}] from " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }

            // Only one input is requested, so only the first byte is read; the result is true only
            // when that byte is exactly 1.
            return inputsSpans.Span[0] == 1;
        }


        /// <summary>
        /// Четене на стойност от регисър за задържа.
        /// </summary>
        /// <typeparam name="T">Тип на върнатия обект.</typeparam>
        /// <param name="unitIdentified">Идентификатор на устройство до което е включен модула.</param>
        /// <param name="startAddress">Начална адреса на модула.</param>
        /// <returns></returns>
        /// <exception cref="VELTETORException"></exception>
        public async Task<T> ReadValueFromHoldingRegisterAsync<T>(
            int unitIdentified, int startAddress)
            where T: unmanaged
        {
            // T must be unmanaged because the library reinterprets the register bytes as T; a
            // 4-byte T covers two 16-bit registers starting at startAddress.
            var outputsSpans = default(Memory<T>);

            try
            {
                // Четем данните от регистъра за задържане заявен от клиента.
                outputsSpans = await this.ReadHoldingRegistersAsync<T>(
                    unitIdentified, startAddress, 1);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                      $"Unable to read holding register [{startAddress}] from " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);                
            }

            // The requested count is one T, so the single element at index 0 is the whole value.
            return outputsSpans.Span[0];
        }

        /// <summary>
        /// Четене на стойност от входен регистър.
        /// </summary>
        /// <typeparam name="T">Тип на върнатия обект.</typeparam>
        /// <param name="unitIdentified">Идентификатор на устройство до което е включен модула.</param>
        /// <param name="startAddress">Начална адреса на модула.</param>
        /// <returns></returns>
        /// <exception cref="VELTETORException"></exception>
        public async Task<T> ReadValueFromAnalogInputAsync<T>(
            int unitIdentified, int startAddress)
            where T : unmanaged
        {
            // As with holding registers, the size of T sets how many 16-bit input registers are
            // read, for example int reads two.
            var inputsSpans = default(Memory<T>);

            try
            {
                // Четем данните от входния регистър заявен от клиента.
                inputsSpans = await this.ReadInputRegistersAsync<T>(
                    unitIdentified, startAddress, 1);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                      $"Unable to read input register [{startAddress}] from " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }

            return inputsSpans.Span[0];
        }


        /// <summary>
        /// Запис на данни в coil регистър.
        /// </summary>
        /// <param name="unitIdentified"></param>
        /// <param name="startAddress"></param>
        /// <param name="value"></param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="VELTETORException"></exception>
        public void WriteValueToCoilRegister(int unitIdentified, int startAddress, bool value)
        {
            // The connection is checked before sending so that a dropped link surfaces as
            // InvalidOperationException and not as a wrapped communication error.
            if(!this.IsConnected)
            {
                throw new InvalidOperationException(
                    $"Modbus device ({this.IPAddress}:{this.Port}) " +
                    $"is not connected any more.");
            }

            try
            {
                // Записва данните към изходите на модула.
                this.WriteSingleCoil(unitIdentified, startAddress, value);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                      $"Unable to write coil register [{startAddress}] from " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }
        }

        /// <summary>
        /// Запис на данни в регистъра за задържане.
        /// </summary>
        /// <param name="unitIdentified"></param>
        /// <param name="startAddress"></param>
        /// <param name="value"></param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="VELTETORException"></exception>
        public void WriteValueToHoldingRegister<T>(
            int unitIdentified, int startAddress, object value)
            where T: unmanaged
        {
            // Same connection precondition as the coil write: a dropped link is reported before
            // any conversion or send.
            if (!this.IsConnected)
            {
                throw new InvalidOperationException(
                    $"Modbus device ({this.IPAddress}:{this.Port}) " +
                    $"is not connected any more.");
            }

            try
            {
                // The boxed value is converted to T first, for example a double 12.0 becomes an
                // int 12 when T is int; a failed conversion lands in the catch below and is
                // reported as a communication error too.
                var convertedValue = (T)Convert.ChangeType(value, typeof(T));

                // Записва данните към сочения модул.
                this.WriteMultipleRegisters<T>(
                    unitIdentified, startAddress, [convertedValue]);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                    $"Unable to write holding register [{startAddress}] " +
                    $"from Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }                                    
        }

        /// <summary>
        /// Проверяват се дали подадените параметри са идетични с тези
        /// за настройка на Modbus връзка.
        /// </summary>
        /// <param name="ipAddres">Адрес на IP.</param>
        /// <param name="port">Порт адрес на IP.</param>
        /// <returns>True/False.</returns>
        internal bool HasParams(IPAddress ipAddres, int port)
        {
            // Port is compared first; the address comparison uses IPAddress.Equals, so the same
            // address given as a separate instance still matches.
            return port == this.Port && IPAddress.Equals(ipAddres);
        }



        /// <summary>
        /// Четене на стойността на брояча на зададен дигитален вход.
        /// </summary>
        /// <param name="unitIdentified"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="VELTETORException"></exception>
        public int ReadDICounter(int unitIdentified, int channel)
        {
            if (!this.IsConnected)
            {
                throw new InvalidOperationException(
                    $"Modbus device ({this.IPAddress}:{this.Port}) " +
                    $"is not connected any more.");
            }

            // Each channel counter takes two 16-bit registers, one 32-bit int, so channel 3 starts
            // at register 6.
            var startAddress = channel * 2;
            try
            {
                // Команда 04h: Четене на сумата от брояча.
                var input = this.ReadInputRegisters<int>(unitIdentified, startAddress, 1);

                // Only one int is requested, so index 0 holds the complete counter value.
                return input[0];
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                      $"Unable to read input registers from " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }
        }

        /// <summary>
        /// Команда 05h: Изчистване на данните на брояча на зададен канал.
        /// 05:Reset DI counter. Coil address=60H+Ch No.
        /// </summary>
        /// <param name="unitIdentified"></param>
        /// <param name="channel"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void ResetDICounter(int unitIdentified, int channel)
        {
            if (!this.IsConnected)
            {
                throw new InvalidOperationException(
                    $"Modbus device ({this.IPAddress}:{this.Port}) " +
                    $"is not connected any more.");
            }           
            // Counter reset coils start at 0x60, so channel 2 is coil 0x62; writing true triggers
            // the reset.
            var startAddress = 0x60 + channel;
            try
            {
                // Записва данните от към изходиътите на модула.
                this.WriteSingleCoil(unitIdentified, startAddress, true);
            }
            catch (Exception ex)
            {
                throw new DeviceCommunicationException(
                      $"Unable to write signle coil to " +
                      $"Modbus device ({this.IPAddress}:{this.Port}).", ex);
            }
        }

        /// <summary>
        /// Включване на връзката.
        /// </summary>
        public void Connect()
        {
            // Calling this on a client that is already connected does nothing, so it is safe to
            // call before every use.
            if (!this.IsConnected)
            {
                try
                {
                    // Включва връзката.
                    this.Connect(
                        new IPEndPoint(this.IPAddress, this.Port), this.ModbusEndianness);
                }
                catch (Exception ex)
                {
                    throw new DeviceCommunicationException(
                        $"Unable to connect to Modbus device " +
                        $"({this.IPAddress}:{this.Port}).", ex);
                }
            }

            // Checked again after the attempt, because Connect can return without throwing and
            // still leave the client disconnected.
            if(!this.IsConnected)
            {
                throw new InvalidOperationException(
                    $"Modbus device ({this.IPAddress}:{this.Port}) " +
                    $"is unable to connected!");
            }            
        }

    }

}
