// A stand-in for the A1560 device, not the device: it lets the programs and the tests run on a
// machine without one. It listens on 127.0.0.1, control port 1560 and data port 1561, one client
// each at a time, keeps every setting by mnemonic and computes each A-scan from them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using A1560ProtoV01LL;

namespace A1560Device
{
    public class Device
    {
        public const int ControlPort = 1560;
        public const int DataPort = 1561;

        private static readonly string[] ReadOnly =
        {
            Mnemonics.DeviceType, Mnemonics.FirmwareVersion, Mnemonics.DeviceProtocol, Mnemonics.SerialNumber, Mnemonics.TvgMode
        };

        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>
        {
            [Mnemonics.AccumulationsCount] = "0",
            [Mnemonics.AccumulationConstantDelay] = "0",
            [Mnemonics.AccumulationRandomDelay] = "0",
            [Mnemonics.AscanLength] = "4096",
            [Mnemonics.PingPong] = "0",
            [Mnemonics.FixedGainStages] = "0 0 0",
            [Mnemonics.UartDebug] = "0",
            [Mnemonics.TvgBypass] = "0",
            [Mnemonics.TvgMode] = "BYPASS",
            [Mnemonics.FirmwareVersion] = "2.0",
            [Mnemonics.DeviceType] = "A1560",
            [Mnemonics.DeviceProtocol] = "0.3",
            [Mnemonics.SerialNumber] = "1560001",
            [Mnemonics.HighPassCutoff] = "0",
            [Mnemonics.HighPassNumber] = "0",
            [Mnemonics.MasterSlaveMode] = "1",
            [Mnemonics.PulseAmplitude] = "100",
            [Mnemonics.DampDuration] = "0",
            [Mnemonics.PulseDuration] = "1.0",
            [Mnemonics.PulseFrequency] = "5000",
            [Mnemonics.ZonderEnable] = "ON",
            [Mnemonics.ZonderReversePolarity] = "OFF",
            [Mnemonics.ZonderMode] = "COMBINED",
            [Mnemonics.SamplingFrequency] = "100",
            [Mnemonics.SourceSync] = Mnemonics.Internal + " 100000",
            [Mnemonics.Debug] = "0",
            [Mnemonics.NewIp] = "127.0.0.1"
        };

        // Guards the settings, the clients and the acquisition state.
        private readonly object _deviceLock = new object();
        private readonly Random _noise = new Random();
        private TcpClient _controlClient;
        private TcpClient _dataClient;
        private CancellationTokenSource _acquisition;
        private uint _triggerCount;
        private int _packetId;

        public void Start()
        {
            var control = new TcpListener(IPAddress.Loopback, ControlPort);
            var data = new TcpListener(IPAddress.Loopback, DataPort);
            control.Start();
            data.Start();
            Run(() =>
            {
                while (true)
                {
                    var client = control.AcceptTcpClient();
                    lock (_deviceLock) { _controlClient?.Close(); _controlClient = client; }
                    Run(() => Serve(client));
                }
            });
            Run(() =>
            {
                while (true)
                {
                    var client = data.AcceptTcpClient();
                    lock (_deviceLock) { _dataClient?.Close(); _dataClient = client; }
                }
            });
        }

        private static void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var reply = Answer(line);
                    Console.WriteLine($"{line} -> {reply}");
                    writer.WriteLine(reply);
                }
            }
            catch (IOException)
            {
                // Replaced by a newer client, or closed by this one.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private string Answer(string line)
        {
            lock (_deviceLock)
            {
                if (line.EndsWith("?"))
                {
                    return _settings.TryGetValue(line.TrimEnd('?'), out var setting) ? "OK " + setting : "ERROR";
                }
                var space = line.IndexOf(' ');
                if (space < 0) return RunCommand(line) ? "OK" : "ERROR";

                var mnemonic = line.Substring(0, space);
                var value = line.Substring(space + 1);
                if (!_settings.ContainsKey(mnemonic) || ReadOnly.Contains(mnemonic)) return "ERROR";
                if (mnemonic == Mnemonics.NewIp && !(IPAddress.TryParse(value, out var ip) && ip.ToString() == value)) return "ERROR";
                _settings[mnemonic] = value;
                return "OK";
            }
        }

        private bool RunCommand(string command)
        {
            switch (command)
            {
                case Mnemonics.Start:
                    // Nothing drives the CTP, SENSOR and TTL inputs here, so only internal sync
                    // acquires.
                    var sync = _settings[Mnemonics.SourceSync];
                    if (_acquisition == null && sync.StartsWith(Mnemonics.Internal))
                    {
                        _acquisition = new CancellationTokenSource();
                        var token = _acquisition.Token;
                        var intervalUs = int.Parse(sync.Substring(Mnemonics.Internal.Length));
                        Run(() => Acquire(intervalUs, token));
                    }
                    return true;
                case Mnemonics.Stop:
                    _acquisition?.Cancel();
                    _acquisition = null;
                    return true;
                case Mnemonics.Flush:
                    return true;
                case Mnemonics.Trigger:
                    SendAscan();
                    return true;
                default:
                    return false;
            }
        }

        private void Acquire(int intervalUs, CancellationToken token)
        {
            var clock = Stopwatch.StartNew();
            double dueUs = 0;
            while (!token.IsCancellationRequested)
            {
                lock (_deviceLock)
                {
                    if (token.IsCancellationRequested) return;
                    SendAscan();
                }
                dueUs += intervalUs;
                var waitMs = (dueUs - clock.Elapsed.TotalMicroseconds) / 1000;
                if (waitMs >= 1) token.WaitHandle.WaitOne((int)waitMs);
            }
        }

        private void SendAscan()
        {
            _triggerCount++;
            if (_dataClient == null) return;
            var samples = Ascan();
            var packet = new MemoryStream();
            var writer = new BinaryWriter(packet);
            writer.Write(++_packetId);
            writer.Write(_triggerCount);
            writer.Write(0u);
            writer.Write(0u);
            writer.Write(samples.Length);
            foreach (var sample in samples) writer.Write(sample);
            try
            {
                _dataClient.GetStream().Write(packet.GetBuffer(), 0, (int)packet.Length);
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is ObjectDisposedException)
            {
                _dataClient.Close();
                _dataClient = null;
            }
        }

        /// <summary>
        /// Noise with one echo burst a quarter of the way in: a sine at the pulse frequency for the
        /// pulse's half cycles, its amplitude the pulse amplitude raised by coarse plus fine gain.
        /// </summary>
        private short[] Ascan()
        {
            var samples = new short[Number(Mnemonics.AscanLength)];
            var samplesPerCycle = Number(Mnemonics.SamplingFrequency) * 1000.0 / Number(Mnemonics.PulseFrequency);
            var halfCycles = 2 * double.Parse(_settings[Mnemonics.PulseDuration], CultureInfo.InvariantCulture);
            var stages = _settings[Mnemonics.FixedGainStages].Split(' ').Select(int.Parse).ToArray();
            var gainDb = -20 * stages[0] + 20 * stages[1] + 20 * stages[2] + Number(Mnemonics.TvgBypass);
            var amplitude = Number(Mnemonics.PulseAmplitude) * Math.Pow(10, gainDb / 20.0);
            var echoStart = samples.Length / 4;
            for (var i = 0; i < samples.Length; i++)
            {
                double sample = _noise.Next(-2, 3);
                var t = i - echoStart;
                if (t >= 0 && t < halfCycles * samplesPerCycle / 2) sample += amplitude * Math.Sin(2 * Math.PI * t / samplesPerCycle);
                samples[i] = (short)Math.Clamp(Math.Round(sample), short.MinValue, short.MaxValue);
            }
            return samples;
        }

        private int Number(string mnemonic)
        {
            return int.Parse(_settings[mnemonic], CultureInfo.InvariantCulture);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            new Device().Start();
            Console.WriteLine($"A1560 stand-in on 127.0.0.1, control port {Device.ControlPort}, data port {Device.DataPort}; Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
