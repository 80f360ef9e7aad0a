using System;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Collections.Concurrent;
using System.Threading;

namespace Quabera
{
    /// <summary>
    /// Represents a Reader
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// Represents the currently conected Device
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// The transport every request goes through; it is null when Connection.Create returns
        /// null, and most members then fail on first use.
        /// </summary>
        private Connection _connection;
        /// <summary>
        /// Shared by all instances and created once per process, so device searches never depend on
        /// a Reader being constructed.
        /// </summary>
        private static DeviceDiscovery _discovery = DeviceDiscovery.Get();
        private Supports _supports;
        private SystemControl _systemcontrol;
        private PeripheryControl _peripherycontrol;
        private TagBuffer _tagbuffer;
        private SmartRead _smartread;
        private Fifo _fifo;
        private Iso15693 _iso15693;
        private ICode _icode;
        private Gen2 _gen2;
        private Em4205 _em4205;
        private Mode3 _mode3;
        private int _delay;

        private DeviceInfo _devinfo;

        /// <summary>
        /// Static and created lazily by CreateLogWriter, so every Reader instance writes to the
        /// same log.
        /// </summary>
        private static LogWriter _log;

        /// <summary>
        /// Upper bound both for opening the port and for reading the device info during Initialize.
        /// </summary>
        private const int RETRIES = 3;
        private const char STX = '\x02';
        private const char ETX = '\x03';
        private const char ACK = '\x06';
        private const char NAK = '\x15';
        private const char SYN = '\x16';
        private const char ESC = '\x1B';


        #region Constructors
        /// <summary>
        /// Creates an instance of the Reader class and opens a connection to the connected reader.
        /// </summary>
        public Reader() : this(Reader.AutoPort(), InitStrategy.FindFastest, true) { }
        /// <summary>
        /// Creates an instance of the Reader class and opens a connection to the given Port.
        /// </summary>
        /// <param name="dst">The target port on which the reader should get contacted.</param>
        /// <param name="strategy">Defines an InitStrategy</param>
        /// <param name="init">Defines if the Initialization should occur on construction.</param>
        public Reader(string dst, InitStrategy strategy = InitStrategy.FindFastest, bool init = true)
            : this(dst, null, strategy, init)
        { }
        /// <summary>
        /// Creates an instance of the Reader class and opens a connection to the given Device.
        /// </summary>
        /// <param name="dst">The target device on which the reader should get contacted.</param>
        /// <param name="strategy">Defines an InitStrategy</param>
        /// <param name="init">Defines if the Initialization should occur on construction.</param>
        public Reader(Device dst, InitStrategy strategy = InitStrategy.FindFastest, bool init = true)
            : this(dst.Target, dst, strategy, init)
        { }
        /// <summary>
        /// Common path for the string and Device constructors; dev wins over the connection's own
        /// type, so a caller-supplied Device keeps its address and name.
        /// </summary>
        private Reader(string dst, Device dev, InitStrategy strategy, bool init)
        {
            CreateLogWriter();
            _log.WriteNewInstance(dst);
            _connection = Connection.Create(dst);

            // When both dev and the connection are null, Device stays null and DiscoverDevice
            // later fails reading its Type.
            if (dev != null)
                Device = dev;
            else if (_connection != null)
                Device = new Device() { Type = _connection.Type };

            Initialize(init, strategy);
        }
        /// <summary>
        /// Creates an instance of the Reader class and opens a connection to the given IPAddress.
        /// </summary>
        /// <param name="address">The target IP address on which the reader should get contacted.</param>
        /// <param name="init">Defines if the Initialization should occur on construction.</param>
        public Reader(IPAddress address, bool init = true)
        {
            CreateLogWriter();
            _log.WriteNewInstance(address.ToString());
            // Device is filled in here rather than from the connection, so Address is only ever
            // set by this constructor.
            _connection = Connection.Create(address);
            Device = new Device() { Type = ConnectionType.TcpIp, Address = address };
            Initialize(init, InitStrategy.FindFastest);
        }
        /// <summary>
        /// Creates an instance of the Reader class and opens a connection to the given Port.
        /// </summary>
        /// <param name="port">The serial port on which the reader should get contacted.</param>
        /// <param name="strategy">Defines an InitStrategy</param>
        /// <param name="init">Defines if the Initialization should occur on construction.</param>
        public Reader(SerialPort port, InitStrategy strategy = InitStrategy.FindFastest, bool init = true)
        {
            CreateLogWriter();
            _log.WriteNewInstance(port.PortName);
            _connection = Connection.Create(port);
            Device = new Device() { Type = _connection.Type };
            Initialize(init, strategy);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Provides access to the method supports provided by the device.
        /// </summary>
        public Supports Supports { get { return _supports; } }
        /// <summary>
        /// Provides access to the system control commands.
        /// </summary>
        public SystemControl SystemControl { get { return _systemcontrol; } }
        /// <summary>
        /// Provides access to the periphery control command.
        /// </summary>
        public PeripheryControl PeripheryControl { get { return _peripherycontrol; } }
        /// <summary>
        /// Provides access to the tag buffer commands.
        /// </summary>
        public TagBuffer Tagbuffer { get { return _tagbuffer; } }
        /// <summary>
        /// Provides access to smart read commands.
        /// </summary>
        public SmartRead SmartRead { get { return _smartread; } }
        /// <summary>
        /// Provides access to the FIFO commands.
        /// </summary>
        public Fifo Fifo { get { return _fifo; } }
        /// <summary>
        /// Provides access to the ISO 15693 commands.
        /// </summary>
        public Iso15693 Iso15693 { get { return _iso15693; } }
        /// <summary>
        /// Provides access to the ISO 15693 ICode commands.
        /// </summary>
        public ICode ICode { get { return _icode; } }
        /// <summary>
        /// Provides access to the ISO 18000Gen2 commands.
        /// </summary>
        public Gen2 Gen2 { get { return _gen2; } }
        /// <summary>
        /// Provides access to the ISO 15693 EM 4205 commands.
        /// </summary>
        public Em4205 Em4205 { get { return _em4205; } }
        /// <summary>
        /// Provides access to the ISO 18000-3 commands.
        /// </summary>
        public Mode3 Mode3 { get { return _mode3; } }
        #endregion Properties
        #region StX ETX Protocol

        /// <summary>
        /// Sends a STX/ETX command and returns the response.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <returns>The response as an ASCII String.</returns>
        /// <exception cref="T:System.FormatException">Thrown if the response could not be read due to a framing character missmatch.</exception>
        /// <exception cref="T:System.TimeoutException">Thrown if a timeout occurs.</exception>
        /// <exception cref="StxEtxChecksumException">Thrown if the response could not be read due to a checksum error.</exception>
        /// <exception cref="StxEtxException">Thrown if the reader returns an error message.</exception>
        public string StxEtxRequest(string cmd)
        {
            // Frame on the wire: STX, command, ETX, then one XOR checksum character over all
            // three.
            StxEtxTransmitRequest(cmd);
            string resp = StxEtxWaitResponse(true);
            // The first four characters are the function number; the reply must echo it,
            // case-insensitively, before it is accepted.
            if (resp.Substring(0, 4).ToUpper() != cmd.Substring(0, 4).ToUpper())
                throw new StxEtxFunctionMismatchException(cmd, resp);

            // Per-device pacing; HandleDeviceIrregularities sets this for models that need a pause
            // between commands.
            if (_delay > 0)
                Thread.Sleep(_delay);

            return resp;
        }
        /// <summary>
        /// Sends a STX/ETX command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        public void StxEtxTransmitRequest(string cmd)
        {
            // The checksum is computed over STX and ETX too, so a received frame including its
            // checksum XORs to zero.
            _connection.Write(STX + cmd + ETX + Checksum(STX + cmd + ETX).ToString());
            _log.WriteTx(cmd);
        }
        /// <summary>
        /// Waits and reads the answer for a prevoiusly sent command.
        /// </summary>
        /// <param name="ack">Controls if the validity of the acknowledge character should be checked.</param>
        /// <returns>The response as an ASCII String.</returns>
        /// <exception cref="T:System.FormatException">Thrown if the response could not be read due to a framing character missmatch.</exception>
        /// <exception cref="T:System.TimeoutException">Thrown if a timeout occurs.</exception>
        /// <exception cref="StxEtxChecksumException">Thrown if the response could not be read due to a checksum error.</exception>
        /// <exception cref="StxEtxException">Thrown if the reader returns an error message.</exception>
        public string StxEtxWaitResponse(bool ack)
        {
            // Kept outside the try so the partial data read before a timeout can be logged.
            string resp = "";
            try
            {
                // First character is the status (ACK or SYN); the rest up to ETX is STX plus
                // payload, then one checksum character follows ETX.
                resp = _connection.ReadChar().ToString();

                resp += _connection.ReadTo(ETX.ToString());
                resp += ETX.ToString();
                resp += _connection.ReadChar().ToString();
            }
            catch (TimeoutException exc)
            {
                _log.Write("Timeout", resp);
                // Rethrowing the caught variable resets the stack trace to this line.
                throw exc;
            }

            // SYN means the reader answered with an error frame; StxEtxException parses the error
            // code out of it.
            if (resp.StartsWith(SYN.ToString(), StringComparison.Ordinal))
            {
                _log.Write("SYN received", resp);
                throw new StxEtxException(resp);
            }
            if (ack && !resp.StartsWith(ACK.ToString(), StringComparison.Ordinal))
            {
                _log.Write("Framing Error", resp);
                throw new StxEtxFramingException(resp);
            }
            // XOR over the whole frame, checksum included, is zero only when the checksum matches.
            if (Checksum(resp) != 0)
            {
                _log.Write("Checksum error", resp);
                throw new StxEtxChecksumException(resp);
            }

            // Strips status and STX in front and ETX and checksum behind; e.g. "\x06\x021002\x03c"
            // yields "1002".
            _log.WriteRx(resp.Substring(2, resp.Length - 4));
            return resp.Substring(2, resp.Length - 4);
        }
        /// <summary>
        /// Reads a single character from the port in timeout.
        /// </summary>
        /// <returns>The Character that was read</returns>
        public char ReadChar()
        {
            return _connection.ReadChar();
        }
        /// <summary>
        /// Reads a line from the port in timeout.
        /// </summary>
        /// <returns>The line that was read.</returns>
        public string ReadLine()
        {
            return _connection.ReadTo(Environment.NewLine);
        }
        /// <summary>
        /// Reads all data from the port that is available
        /// </summary>
        /// <returns>The data that was read.</returns>
        public string ReadExisting()
        {
            return _connection.ReadExisting();
        }
        /// <summary>
        /// Flushes the port.
        /// </summary>
        public void Flush()
        {
            _connection.Flush();
        }

        /// <summary>
        /// XOR of all characters; a string XORed together with its own checksum gives zero.
        /// </summary>
        internal static char Checksum(string src)
        {
            char _checksum = '\x0';
            for (int i = 0; i < src.Length; i++)
                _checksum ^= src[i];
            return _checksum;
        }
        #endregion
        #region Control

        /// <summary>
        /// Sends a STX/ETX ESC character and waits 250 milliseconds
        /// </summary>
        protected internal void StxEtxEsc()
        {
            _log.Write("TX > [ESC]");
            _connection.Write(ESC.ToString());
            // Gives the reader time to abort what it is doing before stale output is discarded by
            // the flush.
            Thread.Sleep(250);
            _connection.Flush();
        }
        /// <summary>
        /// Sends raw binary data to the reader.
        /// </summary>
        /// <param name="data">The data.</param>
        public void TransmitRaw(byte[] data)
        {
            _connection.Write(data);
        }
        #endregion
        #region Port Controll
        /// <summary>
        /// Searches for Devices that are connected via TCP/IP.
        /// </summary>
        /// <param name="timeout">The time to wait.</param>
        /// <returns>A list of devices</returns>
        public static Device[] GetTcpIpPorts(int timeout = 1000)
        {
            return _discovery.Search(ConnectionType.TcpIp, timeout);
        }
        /// <summary>
        /// Searches for Devices that are connected via a serial port.
        /// </summary>
        /// <returns>A list of devices.</returns>
        public static Device[] GetSerialPorts()
        {
            return _discovery.Search(ConnectionType.Serial, 1000);
        }
        /// <summary>
        /// Searches for Devices that are connected via USB.
        /// </summary>
        /// <returns>A list of devices.</returns>
        public static Device[] GetUsbPorts()
        {
            return _discovery.Search(ConnectionType.Usb, 1000);
        }
        /// <summary>
        /// Searches for Devices that are connected via bluetooth.
        /// </summary>
        /// <param name="outgoing">Controls if outgoing bluetooth connections should be searched.</param>
        /// <param name="ingoing">Controls if ingoing bluetooth connections should be searched.</param>
        /// <param name="ingoingdefault">Controls if default ingoing bluetooth connections should be searched.</param>
        /// <returns>A list of devices.</returns>
        public static Device[] GetBluetoothPorts(bool outgoing = true, bool ingoing = false, bool ingoingdefault = false)
        {
            // Flags are OR'ed together; with all three false the search runs with
            // ConnectionType.Unknown.
            ConnectionType type = ConnectionType.Unknown;
            if (outgoing)
                type |= ConnectionType.Bluetooth;
            if (ingoing)
                type |= ConnectionType.BluetoothIn;
            if (ingoingdefault)
                type |= ConnectionType.BluetoothDefaultIn;
            return _discovery.Search(type, 1000);
        }
        /// <summary>
        /// Searches for Devices that are connected via all possible types.
        /// </summary>
        /// <param name="type">The ConnectionType.</param>
        /// <param name="timeout">The time to wait.</param>
        /// <returns>A list of devices.</returns>
        public static Device[] GetPorts(ConnectionType type = ConnectionType.All, int timeout = 1000)
        {
            return _discovery.Search(type, timeout);
        }
        /// <summary>
        /// Closes the connection
        /// </summary>
        public void Close()
        {
            if (_connection.IsOpen)
            {
                _log.Write("Closing Port " + _connection.Target);
                _connection.Close();
            }
        }
        /// <summary>
        /// Opens the connection to the device.
        /// </summary>
        /// <param name="strategy">The init strategy that should be used.</param>
        public void Open(InitStrategy strategy = InitStrategy.Default)
        {
            // Opening an already open connection is a no-op, including any negotiation.
            if (!_connection.IsOpen)
            {
                _log.Write("Opening Port " + _connection.Target);
                try
                {
                    _connection.Open();
                    // Negotiation only runs for an explicit strategy; Default just opens the port.
                    if (strategy != InitStrategy.Default && _connection.CanNegotiate)
                        Negotiate(strategy);
                }
                catch (Exception exc)
                {
                    _log.Write(exc.ToString());
                    throw;
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets a value indicating whether the port is open or not.
        /// </summary>
        public bool IsConnected { get { return _connection.IsOpen; } }
        /// <summary>
        /// Gets the port name or path.
        /// </summary>
        public string TargetName { get { return _connection.Target; } }
        /// <summary>
        /// Gets the Type of Port/Conncetion.
        /// </summary>
        public ConnectionType ConnectionType { get { return _connection.Type; } }
        /// <summary>
        /// Gets the name of the reader.
        /// </summary>
        public string Name { get { return _devinfo.Name; } }
        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string Version { get { return _devinfo.Version; } }
        /// <summary>
        /// Gets the baudrate.
        /// </summary>
        public int Baudrate { get { return _connection.BaudRate; } }
        /// <summary>
        /// Gets or sets the read timeout.
        /// </summary>
        public int ReadTimeout
        {
            get { return _connection.ReadTimeout; }
            set { _connection.ReadTimeout = value; }
        }
        /// <summary>
        /// Gets or sets the write timeout.
        /// </summary>
        public int WriteTimeout
        {
            get { return _connection.WriteTimeout; }
            set { _connection.WriteTimeout = value; }
        }
        /// <summary>
        /// Gets or sets the time to wait after executing a command.
        /// </summary>
        public int Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Returns a <see cref="String"/> that represents the <see cref="Reader"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> that contains information about this instance.</returns>
        public override string ToString()
        {
            return _devinfo.ToString();
        }

        /// <summary>
        /// Used by the parameterless constructor; picks the first USB device found and throws
        /// IOException when there is none.
        /// </summary>
        private static string AutoPort()
        {
            Device[] _ports = GetUsbPorts();

            if (_ports.Length == 0)
                throw new IOException();

            return _ports[0].Port;
        }
        #endregion
        #region Init

        /// <summary>
        /// Order matters: open, build the command groups, negotiate the speed, then read device
        /// info, since negotiation and init both issue commands through the groups.
        /// </summary>
        private void Initialize(bool init, InitStrategy strategy = InitStrategy.FindFastest)
        {
            _delay = 0;
            // A failed open is retried silently; only the third failure propagates.
            for (int i = 0; i < RETRIES; i++)
                try
                {
                    Open();
                    break;
                }
                catch
                {
                    if ((i + 1) == RETRIES)
                        throw;
                }

            _systemcontrol = new SystemControl(this);
            _peripherycontrol = new PeripheryControl(this);
            _tagbuffer = new TagBuffer(this);
            _smartread = new SmartRead(this);
            _fifo = new Fifo(this);
            _iso15693 = new Iso15693(this);
            _icode = new ICode(this);
            _gen2 = new Gen2(this);
            _em4205 = new Em4205(this);
            _mode3 = new Mode3(this);

            // Gives the freshly opened port time to settle before the first command.
            Thread.Sleep(250);
            if (_connection.CanNegotiate)
                Negotiate(strategy);

            if (init)
            {
                _log.Write("Initialize...");
                _log.Indent();

                // Aborts any running operation such as a smart read loop so the reader accepts
                // commands.
                StxEtxEsc(); //first init

                // The third failure escapes, so _devinfo is never left null.
                for (int i = 0; i < RETRIES; i++) //tries to init 3 times max
                {
                    try
                    {
                        _devinfo = _systemcontrol.ReadDeviceInfo();
                    }
                    catch (TimeoutException) //0Timeout -> read new info and press ESC
                    {
                        // A timeout is treated as a stale link: the port is reopened and the
                        // reader escaped before the next try.
                        if ((i + 1) == RETRIES)
                            throw;
                        Close();
                        Open();
                        Thread.Sleep(250);
                        StxEtxEsc();
                        continue;
                    }
                    catch (StxEtxException exc) //07Device not ready -> press ESC
                    {
                        // Only DeviceNotReady is retried; any other reader error aborts
                        // initialization.
                        if ((exc.Code != StxEtxError.DeviceNotReady) || ((i + 1) == RETRIES))
                            throw;
                        else
                            StxEtxEsc();
                        continue;
                    }
                    break;
                }

                HandleDeviceIrregularities();
                _supports = new Supports(this); //Get Supported functions

                _log.Unindent();
                _log.Write("Initialization finished.");
            }
        }

        private void HandleDeviceIrregularities()
        {
            // This model needs a 50 ms pause after each command; see StxEtxRequest.
            if (_devinfo.Name.Equals("SIL1500"))
                _delay = 50;
        }

        #endregion
        #region Baud rate detection

        private void CreateLogWriter()
        {
            if (_log == null)
                _log = new LogWriter();
        }

        /// <summary>
        /// Detection first finds the speed the reader currently uses, then FindFastest asks it to
        /// switch to the highest speed both sides accept.
        /// </summary>
        private bool Negotiate(InitStrategy strategy)
        {
            int _defaultTimeout = _connection.ReadTimeout;
            // Short timeout so each wrong baud rate in the probe fails quickly; the previous value
            // is restored at the end.
            _connection.ReadTimeout = 500;

            if ((strategy == InitStrategy.DetectCurrent) || (strategy == InitStrategy.FindFastest))
            {
                // 9600 is tried first, then fastest to slowest; the first rate that passes
                // InterfaceTest is kept.
                int[] _defaultbauds = new int[] { 9600, 230400, 115200, 57600, 38400, 28800, 19200, 14400 };

                _log.Write("Detecting baud rate...");
                _log.Indent();

                foreach (int _baudrate in _defaultbauds)
                {
                    try
                    {
                        // Rates above what the connection supports are skipped without being
                        // tried.
                        if (_baudrate <= _connection.MaxBaudRate)
                        {
                            _log.Write("Setting Baud rate to " + _baudrate);
                            _connection.BaudRate = _baudrate;
                            StxEtxEsc();
                            _connection.Flush();

                            this.SystemControl.InterfaceTest();
                            break;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Every failure, not just a timeout, moves on to the next rate; when all
                        // fail the last rate set stays active.
                        _log.Write(exc.ToString());
                    }
                }

                _log.Unindent();
                _log.Write("Detected baud rate: " + _connection.BaudRate);
            }

            if (strategy == InitStrategy.FindFastest)
            {
                // Fastest first, so the loop stops at the highest rate the reader accepts.
                int[] _defaultbauds = new int[] { 230400, 115200, 57600, 38400, 28800, 19200, 14400, 9600 };

                _log.Write("Negotiating baud rate...");
                _log.Indent();

                foreach (int _baudrate in _defaultbauds)
                {
                    if (_baudrate <= _connection.MaxBaudRate)
                    {
                        _log.Write("Setting Baud rate to " + _baudrate);

                        try
                        {
                            // The reader switches after acknowledging at the old rate, so the
                            // local rate is changed only after this call returns.
                            this.SystemControl.SetBaudRate(_baudrate);
                            _connection.BaudRate = _baudrate;
                            Thread.Sleep(250);
                            _connection.Flush();

                            this.SystemControl.InterfaceTest();

                            _log.Unindent();
                            _log.Write("Negotiated baud rate: " + _connection.BaudRate);
                        }
                        catch (StxEtxException exc)
                        {
                            // Only a rejected parameter value means "try a slower rate"; any other
                            // reader error escapes, and a timeout escapes too, both with the
                            // previous ReadTimeout restored.
                            if (exc.Code != StxEtxError.InvalidParameterValue)
                            {
                                _connection.ReadTimeout = _defaultTimeout;
                                throw;
                            }

                            _log.Write("Baud rate not supported!");
                            continue;
                        }
                        catch (TimeoutException)
                        {
                            _connection.ReadTimeout = _defaultTimeout;
                            throw;
                        }

                        break;
                    }
                }
            }

            _connection.ReadTimeout = _defaultTimeout;
            return true;
        }

        #endregion

        /// <summary>
        /// Reads the device info only if it was never read, e.g. when the Reader was created with
        /// init set to false.
        /// </summary>
        public void InitDeviceInfo()
        {
            if (_devinfo == null)
            {
                _devinfo = _systemcontrol.ReadDeviceInfo();
            }
        }
        #region RTI
        public delegate void RealTimeInventoryTagHandler(Tag tag);
        public event RealTimeInventoryTagHandler RealTimeInventoryTag;

        public delegate void RealTimeInventoryFinishedHandler(int count);
        public event RealTimeInventoryFinishedHandler RealTimeInventoryFinished;

        private class RealTimeInventoryParameters
        {
            public string Command;
            public bool Loop;
            public RealTimeInventoryParse Parse;
        }

        internal delegate Inventory RealTimeInventoryParse(string resp);

        private Thread _rtiThread;
        /// <summary>
        /// Volatile because the flags are written by the caller's thread and read by the inventory
        /// thread.
        /// </summary>
        private volatile bool _stop;
        private volatile bool _force;

        /// <summary>
        /// Runs the inventory on a new thread; the events are raised on that thread, not on the
        /// caller's.
        /// </summary>
        internal void StartRealTimeInventory(string cmd, bool loop, RealTimeInventoryParse parse)
        {
            RealTimeInventoryParameters _param = new RealTimeInventoryParameters();
            _param.Command = cmd;
            _param.Loop = loop;
            _param.Parse = parse;
            _stop = false;
            _rtiThread = new Thread(this.RealTimeInventoryThread);
            _rtiThread.Start(_param);
        }

        /// <summary>
        /// Blocks until the inventory thread ends; without force the thread still drains responses
        /// until one yields no tags or none comes in time.
        /// </summary>
        internal void StopRealTimeInventory(bool force)
        {
            _force = force;
            _stop = true;
            // Throws if StartRealTimeInventory was never called, because _rtiThread is null.
            _rtiThread.Join();
        }

        private void RealTimeInventoryThread(object inparam)
        {
            string _resp;
            int _tagcount;
            int _totalcount;

            RealTimeInventoryParameters _param = inparam as RealTimeInventoryParameters;

            do
            {
                _totalcount = 0;
                StxEtxTransmitRequest(_param.Command);
                // Reads response frames for one request until a response carries zero tags.
                do
                {
                    // A timeout leaves this at -1, so waiting continues instead of ending the
                    // round, until a stop is asked for.
                    _tagcount = -1;
                    try
                    {
                        _resp = StxEtxWaitResponse(true);

                        Inventory _inv = _param.Parse(_resp);
                        foreach (Tag _t in _inv)
                        {
                            // Copied first, so a handler removed meanwhile on another thread
                            // can't leave it null between the check and the call.
                            RealTimeInventoryTagHandler _handler = RealTimeInventoryTag;
                            if ((_handler != null) && (_t != null))
                                _handler(_t);
                        }
                        _tagcount = _inv.Tags.Count;
                        _totalcount += _tagcount;
                    }
                    catch (TimeoutException)
                    {
                        // Once a stop is asked for, a timeout ends the round, since the reader
                        // may no longer answer.
                        if (_stop)
                            _tagcount = 0;
                    }
                    catch (Exception exc)
                    {
                        // Any other failure is logged and ends the inventory, so it can't escape
                        // this thread and end the process.
                        _log.Write(exc.ToString());
                        _stop = true;
                        _tagcount = 0;
                    }

                } while ((_tagcount != 0) && ((!_stop) || (!_force)));

                RealTimeInventoryFinishedHandler _finished = RealTimeInventoryFinished;
                if (_finished != null)
                    _finished(_totalcount);
            }
            while (_param.Loop && !_stop);
        }
        #endregion
    }
}
