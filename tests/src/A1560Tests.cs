using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using A1560APICOM;
using A1560ProtoV01LL;
using PortClientLibrary;
using PortClientLibrary.Ports;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of both programs, called on A1560 as the programs call it.
    /// </summary>
    [Collection("Device")]
    public class A1560Tests : IDisposable
    {
        private const string Address = DeviceFixture.Address;
        private readonly A1560 _device = new A1560();
        private readonly BlockingCollection<AcquisitionData> _received = new BlockingCollection<AcquisitionData>();

        public A1560Tests()
        {
            _device.DataReceived += _received.Add;
        }

        public void Dispose()
        {
            _device.Disconnect();
        }

        private AcquisitionData Next()
        {
            Assert.True(_received.TryTake(out var data, 5000), "no A-scan arrived");
            return data;
        }

        private void AssertNoneArrives()
        {
            Thread.Sleep(300);
            Assert.Empty(_received);
        }

        /// <summary>
        /// Reads a setting on a control connection of its own, so A1560 must be disconnected.
        /// </summary>
        private static string OnDevice(string mnemonic)
        {
            using var commander = new PortCommander(Address);
            var read = Command.ReadCommand(mnemonic);
            commander.PerformCommand(read);
            return read.Value;
        }

        [Fact]
        public void ConnectReachesTheDeviceAndDisconnectEndsTheConnection()
        {
            _device.Connect(Address);
            _device.Connect(Address);
            Assert.Equal(1560001, _device.SerialNumber);
            _device.Disconnect();
            _device.Disconnect();

            Assert.Throws<IOException>(() => _device.Start());
            Assert.Throws<IOException>(() => _device.Flush());
            Assert.Throws<IOException>(() => _device.VectorLengthSamples = 2048);
        }

        [Fact]
        public void StartAcquiresOnTheInternalTimerUntilStop()
        {
            _device.Connect(Address);
            _device.VectorLengthSamples = 1024;
            _device.TriggeringMode = 1;
            _device.TriggeringIntervalUs = 1000;
            _device.Start();
            var first = Next();
            var second = Next();
            _device.Stop();

            Assert.Equal(1024, first.Vector.Length);
            Assert.Equal(first.Id + 1, second.Id);
            Assert.Equal(first.Ctp[0] + 1, second.Ctp[0]);
            Assert.Equal(new uint[] { 0, 0 }, second.Ctp.Skip(1));
            Thread.Sleep(300);
            while (_received.TryTake(out _)) { }
            AssertNoneArrives();
        }

        [Fact]
        public void FlushDropsTheAscansNotYetDelivered()
        {
            var release = new ManualResetEventSlim();
            _device.DataReceived += _ => release.Wait();
            _device.Connect(Address);
            _device.Stop();
            _device.TriggeringMode = 0;
            for (var i = 0; i < 5; i++) _device.Start();
            // The first A-scan is held in the handler, the other four wait in the queue.
            Thread.Sleep(500);
            _device.Flush();
            release.Set();

            Next();
            AssertNoneArrives();
        }

        [Fact]
        public void SetNewIpReachesTheDeviceAndAMalformedOneIsRefused()
        {
            _device.Connect(Address);
            _device.SetNewIp("192.168.1.20");
            Assert.Throws<IOException>(() => _device.SetNewIp("192.168.1"));
            _device.Disconnect();

            Assert.Equal("192.168.1.20", OnDevice(Mnemonics.NewIp));
        }

        private int FullDemoCycle()
        {
            _device.Connect(Address);
            _device.Stop();
            _device.Flush();
            _device.TriggeringMode = 1;
            _device.TriggeringIntervalUs = 100000;
            Assert.Equal(1560001, _device.SerialNumber);
            Assert.Equal(HardwareVersion.V.A1560, _device.UnitVersion);
            Assert.Equal(FirmwareVersion.V.V20, _device.FirmwareVersion);
            Assert.Equal(ProtocolVersion.V.V03, _device.ProtocolVersion);
            _device.Start();
            var peak = Enumerable.Range(0, 10).Max(_ => Next().Vector.Max());
            _device.Stop();
            _device.Disconnect();
            return peak;
        }

        [Fact]
        public void FullDemoCycleReadsTheIdentityAndItsPeakGrowsWithGain()
        {
            _device.Connect(Address);
            _device.PulseVoltage = 100;
            _device.GainDb = 0;
            var quiet = FullDemoCycle();
            _device.Connect(Address);
            _device.GainDb = 20;
            var loud = FullDemoCycle();

            Assert.InRange(quiet, 90, 110);
            Assert.InRange(loud, 900, 1100);
        }

        [Fact]
        public void EachSettingReachesTheDeviceThroughItsClass()
        {
            _device.Connect(Address);
            _device.VectorLengthSamples = 2048;
            _device.SamplingFrequencyMhz = 50;
            _device.TriggeringMode = 2;
            _device.TriggeringIntervalUs = 3000;
            _device.GainDb = 75;
            _device.InputFilterNumber = 3;
            _device.PulseVoltage = 250;
            _device.BurstFrequencyKhz = 2000;
            _device.BurstLengthNumber = 5;
            _device.TransducerType = 0;
            _device.AveragingFactor = 8;
            _device.AveragingPeriodNs = 100;
            _device.AveragingRandomValueNs = 10;
            _device.Disconnect();

            Assert.Equal("2048", OnDevice(Mnemonics.AscanLength));
            Assert.Equal("50", OnDevice(Mnemonics.SamplingFrequency));
            Assert.Equal("CTP", OnDevice(Mnemonics.SourceSync));
            Assert.Equal("0 1 1", OnDevice(Mnemonics.FixedGainStages));
            Assert.Equal("35", OnDevice(Mnemonics.TvgBypass));
            Assert.Equal("3", OnDevice(Mnemonics.HighPassNumber));
            Assert.Equal("250", OnDevice(Mnemonics.PulseAmplitude));
            Assert.Equal("2000", OnDevice(Mnemonics.PulseFrequency));
            Assert.Equal("2.5", OnDevice(Mnemonics.PulseDuration));
            Assert.Equal("SPLIT", OnDevice(Mnemonics.ZonderMode));
            Assert.Equal("8", OnDevice(Mnemonics.AccumulationsCount));
            Assert.Equal("100", OnDevice(Mnemonics.AccumulationConstantDelay));
            Assert.Equal("10", OnDevice(Mnemonics.AccumulationRandomDelay));

            _device.Connect(Address);
            _device.BurstPeriodNs = 400;
            _device.TriggeringMode = 1;
            Assert.Throws<ArgumentOutOfRangeException>(() => _device.InputFilterNumber = 4);
            _device.Disconnect();

            Assert.Equal("2500", OnDevice(Mnemonics.PulseFrequency));
            Assert.Equal("INTERNAL 3000", OnDevice(Mnemonics.SourceSync));
            Assert.Equal("3", OnDevice(Mnemonics.HighPassNumber));
        }

        [Fact]
        public void GainSplitsIntoCoarseAndFineAndAGainNeitherTakesChangesNothing()
        {
            _device.Connect(Address);
            _device.GainDb = -5;
            Assert.Throws<ArgumentOutOfRangeException>(() => _device.GainDb = 81);
            Assert.Throws<ArgumentOutOfRangeException>(() => _device.GainDb = -21);
            _device.Disconnect();

            Assert.Equal("1 0 0", OnDevice(Mnemonics.FixedGainStages));
            Assert.Equal("15", OnDevice(Mnemonics.TvgBypass));
        }

        [Fact]
        public void TriggeringModesSelectTheSyncSourceAndOthersAreRefused()
        {
            _device.Connect(Address);
            _device.TriggeringMode = 4;
            _device.Disconnect();
            Assert.Equal("TTL", OnDevice(Mnemonics.SourceSync));

            _device.Connect(Address);
            _device.TriggeringMode = 3;
            _device.Start();
            AssertNoneArrives();
            _device.Stop();
            Assert.Throws<ArgumentOutOfRangeException>(() => _device.TriggeringMode = 5);
            _device.Disconnect();
            Assert.Equal("SENSOR", OnDevice(Mnemonics.SourceSync));
        }

        [Fact]
        public void MinimalExampleTakesOneAscanInManualMode()
        {
            _device.Connect(Address);
            _device.Stop();
            _device.TriggeringMode = 0;
            _device.VectorLengthSamples = 1024;
            _device.Start();

            Assert.Equal(1024, Next().Vector.Length);
            AssertNoneArrives();
        }
    }
}
