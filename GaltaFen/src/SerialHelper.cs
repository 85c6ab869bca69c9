/*
 * Wraps a SerialPort for sending bytes and for handing received bytes to a callback.
 * InitSerialPort, SendData and DeInitSerialPort manage one static instance, and instances can also
 * be created directly. The five-argument constructor hooks the port's DataReceived event; the
 * handler drains the waiting bytes and passes them asynchronously to this class's DataReceived
 * event. While ReceiveEventFlag is true, both receiving and SendDataC return without doing
 * anything.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace GaltaFen
{
    public class SerialHelper
    {
        public delegate void DelSerialDataReceive(object sender, SerialDataReceivedEventArgs e, byte[] bits);

        private static SerialHelper instance;


        public event DelSerialDataReceive DataReceived;

        private SerialPort _serialPort;
        public bool ReceiveEventFlag = false;

        public SerialHelper()
        {
            // Creates a port with SerialPort defaults and no handlers attached. The public
            // setSerialPort overload configures it and hooks reception.
            _serialPort = new SerialPort();
        }


        public SerialHelper(string comPortName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            _serialPort = new SerialPort(comPortName, baudRate, parity, dataBits, stopBits);
            // Raises RTS; the public setSerialPort overload turns it off again.
            _serialPort.RtsEnable = true;
            _serialPort.ReadTimeout = 3000;
            setSerialPort();
        }

        ~SerialHelper()
        {
            if (_serialPort != null && _serialPort.IsOpen) _serialPort.Close();
        }

        public static bool InitSerialPort(string valPortName, int valBaudRate, DelSerialDataReceive valDataRecv = null)
        {
            try
            {
                // The old port is closed and its subscribers are dropped before a new one is
                // created, so the same port name can be reopened.
                if (instance != null)
                {
                    instance.closePort();
                    instance.DataReceived = null;
                    instance = null;
                }

                // Framing is fixed at no parity, 8 data bits and one stop bit. A null valDataRecv
                // leaves DataReceived empty, so received bytes are read and then discarded.
                instance = new SerialHelper(valPortName, valBaudRate, Parity.None, 8, StopBits.One);
                instance.openPort();
                instance.DataReceived += valDataRecv;
            }
            catch (Exception)
            {
                // When Open fails, any port that was created is closed and no instance is kept, so
                // SendData then returns false.
                if (instance != null)
                {
                    instance.closePort();
                }
                instance = null;
                return false;
            }

            return true;
        }

        public static bool DeInitSerialPort()
        {
            try
            {
                if (instance == null)
                {
                    return true;
                }
                // If closePort throws, the instance stays set and false is returned.
                instance.closePort();
                instance = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool openPort()
        {
            var retVal = false;

            // SerialPort.Open throws on a port that is already open, so an open port is closed
            // first.
            if (_serialPort.IsOpen) _serialPort.Close();
            try
            {
                _serialPort.Open();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        public void closePort()
        {
            if (_serialPort.IsOpen) _serialPort.Close();
        }


        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (ReceiveEventFlag)
            {
                return;
            }

            try
            {
                // The 20 ms pause lets bytes that arrive close together be gathered into one read,
                // rather than raising one event per byte at threshold 1.
                Thread.Sleep(20);
                // An earlier event may already have drained the buffer; a zero-length read raises
                // nothing.
                var bits = new byte[_serialPort.BytesToRead];
                _serialPort.Read(bits, 0, bits.Length);
                if (bits.Length == 0)
                {
                    return;
                }
#pragma warning disable VSTHRD110 // Observe result of async calls
                // BeginInvoke runs the subscriber asynchronously, so the port's event thread does
                // not wait for it. A UI subscriber must marshal back to its own thread.
                DataReceived?.BeginInvoke(sender, e, bits, null, null);
            }
            catch (Exception)
            {
                // The port closed or failed while reading. Nothing catches an exception on the
                // port's event thread, so it would end the process; the read is dropped instead.
            }
        }

        /// <summary>
        /// Subscribed to the port's errors but takes no action on them.
        /// </summary>
        private void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        /// <summary>
        ///     发送数据
        /// </summary>
        /// <param name="valData">发送的字节</param>
        public static bool SendData(byte[] valData)
        {
            // True means only that SendDataC was called. That call still skips the write while
            // ReceiveEventFlag is set or the port is closed.
            if (instance == null)
            {
                return false;
            }
            instance.SendDataC(valData);
            return true;
        }
        /// <summary>
        ///     发送数据
        /// </summary>
        /// <param name="data">发送的字节</param>
        public void SendDataC(byte[] data)
        {
            if (ReceiveEventFlag)
            {
                return;
            }

            try
            {
                if (_serialPort.IsOpen)
                {
                    // Exceptions from Write are rethrown to the caller.
                    _serialPort.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        private void setSerialPort()
        {
            if (_serialPort != null)
            {
                _serialPort.ReceivedBytesThreshold = 1; //The event raised every 1 byte received buffer
                // Each call adds the handlers once more; the five-argument constructor already
                // makes one such call.
                _serialPort.DataReceived += _serialPort_DataReceived;
                _serialPort.ErrorReceived += _serialPort_ErrorReceived;
            }
        }


        public void setSerialPort(string comPortName, int baudRate, int dataBits, int stopBits)
        {
            // Settings are applied to a closed port, which stays closed until openPort is called.
            if (_serialPort.IsOpen) _serialPort.Close();
            _serialPort.PortName = comPortName;
            _serialPort.BaudRate = baudRate;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = dataBits;
            // The stopBits value is cast directly to the StopBits enum, where 0 is None, 1 One, 2
            // Two and 3 OnePointFive.
            _serialPort.StopBits = (StopBits)stopBits;
            _serialPort.Handshake = Handshake.None;
            _serialPort.RtsEnable = false;
            _serialPort.ReadTimeout = 3000;
            _serialPort.NewLine = @"/r/n";
            setSerialPort();
        }
    }
}
