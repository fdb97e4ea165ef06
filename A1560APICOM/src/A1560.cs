using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using A1560ProtoV01LL;
using ParameterProperties;
using PortClientLibrary;
using PortClientLibrary.Ports;
using Utilities;
using ValidValueRange;

namespace A1560APICOM
{
    /// <summary>
    /// The A1560 as both programs use it: commands and settings over the control port, A-scans
    /// from the data port delivered through DataReceived.
    /// </summary>
    public class A1560
    {
        /// <summary>
        /// A-scans arrive on this TCP port. Commands go through PortCommander, which is given only
        /// the address.
        /// </summary>
        public const int DataPort = 1561;

        private readonly AscanSamples _ascanSamples = new AscanSamples();
        private readonly SamplingFrequencyMhz _samplingFrequencyMhz = new SamplingFrequencyMhz { ValidValueSet = new ValidValueRangeInt(1, 100) };
        private readonly MeasuringIntervalUs _measuringIntervalUs = new MeasuringIntervalUs();
        private readonly SynchronizationSource _synchronizationSource = new SynchronizationSource { ValidValueSet = new ValidValueRangeInt(1, 3) };
        private readonly CoarseGainDb _coarseGainDb = new CoarseGainDb();
        private readonly FineGainDb _fineGainDb = new FineGainDb();
        private readonly HiPassFilterNo _hiPassFilterNo = new HiPassFilterNo();
        private readonly PulseAmplitudeVpp _pulseAmplitudeVpp = new PulseAmplitudeVpp { ValidValueSet = new ValidValueRangeInt(0, 400) };
        private readonly PulseFrequencyKhz _pulseFrequencyKhz = new PulseFrequencyKhz();
        private readonly PulseDurationHalfCycles _pulseDurationHalfCycles = new PulseDurationHalfCycles();
        private readonly RxTxCombined _rxTxCombined = new RxTxCombined { ValidValueSet = new ValidValueRangeInt(0, 1) };
        private readonly AccumulationsCount _accumulationsCount = new AccumulationsCount();
        private readonly AccumulationsMeasuringIntervalNs _accumulationsIntervalNs = new AccumulationsMeasuringIntervalNs();
        private readonly AccumulationsMeasuringIntervalRandomizationNs _accumulationsRandomizationNs = new AccumulationsMeasuringIntervalRandomizationNs();
        private readonly A1560ProtoV01LL.SerialNumber _serialNumber = new A1560ProtoV01LL.SerialNumber();
        private readonly HardwareVersion _hardwareVersion = new HardwareVersion();
        private readonly A1560ProtoV01LL.FirmwareVersion _firmwareVersion = new A1560ProtoV01LL.FirmwareVersion();
        private readonly A1560ProtoV01LL.ProtocolVersion _protocolVersion = new A1560ProtoV01LL.ProtocolVersion();
        /// <summary>
        /// Connect and Disconnect set and clear the Commander of every entry here. A parameter left
        /// out of this array would have no commander to send through.
        /// </summary>
        private readonly IParameterPropWithCommander[] _settings;

        /// <summary>
        /// Scans are queued so that ReceiveAscans only reads. DataReceived handlers are run from
        /// the queue, not from the reading loop.
        /// </summary>
        private readonly ProcessingQueue<AcquisitionData> _dataQueue = new ProcessingQueue<AcquisitionData>(1000);
        private PortCommander _commander;
        private TcpClient _dataClient;
        private Thread _receiver;

        private int _triggeringMode;
        /// <summary>
        /// The default is 100 ms. It reaches the device only when mode 1 is selected, or when it is
        /// set while mode 1 is active.
        /// </summary>
        private int _triggeringIntervalUs = 100000;

        public A1560()
        {
            _settings = new IParameterPropWithCommander[]
            {
                _ascanSamples, _samplingFrequencyMhz, _measuringIntervalUs, _synchronizationSource,
                _coarseGainDb, _fineGainDb, _hiPassFilterNo, _pulseAmplitudeVpp, _pulseFrequencyKhz,
                _pulseDurationHalfCycles, _rxTxCombined, _accumulationsCount, _accumulationsIntervalNs,
                _accumulationsRandomizationNs, _serialNumber, _hardwareVersion, _firmwareVersion, _protocolVersion
            };
            // The lambda reads DataReceived each time it runs, so handlers added after
            // construction still get scans.
            _dataQueue.OnProcessData += data => DataReceived?.Invoke(data);
        }

        public event Action<AcquisitionData> DataReceived;

        public void Connect(string address)
        {
            // Any earlier connection is closed first, so reconnecting leaves only one receiver
            // thread and one commander.
            Disconnect();
            _dataClient = new TcpClient(address, DataPort);
            _commander = new PortCommander(address);
            foreach (var setting in _settings) setting.Commander = _commander;
            _dataQueue.DoWork();
            var reader = new BinaryReader(_dataClient.GetStream());
            // As a background thread it does not keep the process alive after Main returns.
            _receiver = new Thread(() => ReceiveAscans(reader)) { IsBackground = true };
            _receiver.Start();
        }

        public void Disconnect()
        {
            // A null commander means not connected, so a second call, or a call before Connect,
            // does nothing.
            if (_commander == null) return;
            foreach (var setting in _settings) setting.Commander = null;
            _commander.Dispose();
            _commander = null;
            // Closing the data client makes the blocked read in ReceiveAscans throw, which ends
            // that thread. The Join that follows depends on this close.
            _dataClient.Close();
            _receiver.Join();
            // The queue is stopped only after the receiver has ended, so no scan is queued after
            // Stop.
            _dataQueue.Stop();
        }

        public void Start()
        {
            // In manual mode each Start asks for exactly one A-scan.
            Perform(new Command(_triggeringMode == 0 ? Mnemonics.Trigger : Mnemonics.Start));
        }

        public void Stop()
        {
            Perform(new Command(Mnemonics.Stop));
        }

        public void Flush()
        {
            Perform(new Command(Mnemonics.Flush));
            // After the device flush, this drops scans already received but not yet passed to
            // DataReceived.
            _dataQueue.ClearQueue();
        }

        public void SetNewIp(string address)
        {
            Perform(Command.WriteCommand(Mnemonics.NewIp, address));
        }

        public int VectorLengthSamples { set => _ascanSamples.Write(value); }
        public int SamplingFrequencyMhz { set => _samplingFrequencyMhz.Write(value); }

        /// <summary>
        /// 0 manual, 1 internal timer, 2 to 4 the external sources CTP, SENSOR and TTL.
        /// </summary>
        public int TriggeringMode
        {
            set
            {
                // Only 0 to 4 are valid. A rejected value changes neither the device nor the
                // stored mode.
                if (value < 0 || value > 4) throw new ArgumentOutOfRangeException(nameof(TriggeringMode));
                // The stored interval is written when mode 1 is entered, so an interval set in
                // another mode takes effect now.
                if (value == 1) _measuringIntervalUs.Write(_triggeringIntervalUs);
                // Modes 2 to 4 become sources 1 to 3, which fits the 1 to 3 range of
                // _synchronizationSource. Mode 0 writes nothing, and Start then sends Trigger.
                if (value > 1) _synchronizationSource.Write(value - 1);
                _triggeringMode = value;
            }
        }

        public int TriggeringIntervalUs
        {
            set
            {
                if (_triggeringMode == 1) _measuringIntervalUs.Write(value);
                _triggeringIntervalUs = value;
            }
        }

        /// <summary>
        /// The largest coarse stage not above the gain, and the rest as fine gain.
        /// </summary>
        public int GainDb
        {
            set
            {
                // For example, 45 splits into 40 and 5, 25 into 20 and 5, and -5 into -20 and 15.
                var coarse = value >= 40 ? 40 : value >= 20 ? 20 : value >= 0 ? 0 : -20;
                // The fine part is checked before either write, so a rejected gain leaves both
                // stages unchanged.
                if (!_fineGainDb.Accepts(value - coarse)) throw new ArgumentOutOfRangeException(nameof(GainDb));
                _coarseGainDb.Write(coarse);
                _fineGainDb.Write(value - coarse);
            }
        }

        public int InputFilterNumber { set => _hiPassFilterNo.Write(value); }
        public int PulseVoltage { set => _pulseAmplitudeVpp.Write(value); }
        public int BurstFrequencyKhz { set => _pulseFrequencyKhz.Write(value); }
        /// <summary>
        /// Converts a period in ns to kHz: 2000 ns gives 500 kHz. Integer division truncates, so
        /// 3000 ns gives 333, and 0 throws DivideByZeroException.
        /// </summary>
        public int BurstPeriodNs { set => _pulseFrequencyKhz.Write(1000000 / value); }
        public int BurstLengthNumber { set => _pulseDurationHalfCycles.Write(value); }
        public int TransducerType { set => _rxTxCombined.Write(value); }
        public int AveragingFactor { set => _accumulationsCount.Write(value); }
        public int AveragingPeriodNs { set => _accumulationsIntervalNs.Write(value); }
        public int AveragingRandomValueNs { set => _accumulationsRandomizationNs.Write(value); }

        public int SerialNumber => _serialNumber.Read();
        public HardwareVersion.V UnitVersion => (HardwareVersion.V)_hardwareVersion.Read();
        public A1560ProtoV01LL.FirmwareVersion.V FirmwareVersion => (A1560ProtoV01LL.FirmwareVersion.V)_firmwareVersion.Read();
        public A1560ProtoV01LL.ProtocolVersion.V ProtocolVersion => (A1560ProtoV01LL.ProtocolVersion.V)_protocolVersion.Read();

        private void Perform(Command command)
        {
            if (_commander == null) { throw new IOException("No connection with the control port had been established"); }
            _commander.PerformCommand(command);
            // A command the device does not mark as executed is raised as an IOException carrying
            // the command text.
            if (!command.IsExecuted) { throw new IOException($"The device refused \"{command.Text}\""); }
        }

        private void ReceiveAscans(BinaryReader reader)
        {
            try
            {
                // Each packet, little-endian: id, three CTP words, sample count, samples.
                while (true)
                {
                    var data = new AcquisitionData
                    {
                        Id = reader.ReadInt32(),
                        Ctp = new[] { reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32() }
                    };
                    data.Vector = new short[reader.ReadInt32()];
                    for (var i = 0; i < data.Vector.Length; i++) data.Vector[i] = reader.ReadInt16();
                    _dataQueue.QueueData(data);
                }
            }
            catch (IOException)
            {
                // The data port was closed: by Disconnect, or by the device.
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
