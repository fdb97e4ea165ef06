using System;
using System.IO;
using A1560ProtoV01LL;
using ParameterProperties;
using PortClientLibrary;
using PortClientLibrary.Ports;
using ValidValueRange;
using Xunit;

namespace Tests
{
    [Collection("Device")]
    public class SettingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own commander, and
        /// Dispose closes it.
        /// </summary>
        private readonly PortCommander _commander = new PortCommander(DeviceFixture.Address);

        public void Dispose()
        {
            _commander.Dispose();
        }

        private string OnDevice(string mnemonic)
        {
            // A raw read command shows the wire string exactly as stored, without the setting's
            // conversion.
            var read = Command.ReadCommand(mnemonic);
            _commander.PerformCommand(read);
            return read.Value;
        }

        /// <summary>
        /// A setting on any mnemonic, so that the device's refusals can be met.
        /// </summary>
        private class AnySetting : ParameterProp
        {
            private readonly string _mnemonic;

            public AnySetting(string mnemonic)
            {
                _mnemonic = mnemonic;
                // A range of 0 to 10 lets small writes pass local validation, so any refusal must
                // come from the device.
                ValidValueSet = new ValidValueRangeInt(0, 10);
            }

            protected override string Mnemonic => _mnemonic;
        }

        [Fact]
        public void AWrittenValueReadsBackAndOneOutOfRangeIsNotSent()
        {
            var samples = new AscanSamples { Commander = _commander };
            samples.Write(2048);
            Assert.Equal(2048, samples.Read());

            // 100 falls outside the range, so nothing is sent: the device still holds "2048", and
            // LastValue keeps the last good value.
            Assert.Throws<ArgumentOutOfRangeException>(() => samples.Write(100));
            Assert.Equal("2048", OnDevice(Mnemonics.AscanLength));
            Assert.Equal(2048, samples.LastValue);
        }

        [Fact]
        public void ARefusedWriteOrReadThrowsAndNoCommanderIsAnIOException()
        {
            var readOnly = new AnySetting(Mnemonics.DeviceType) { Commander = _commander };
            // The device refuses a write to its type, and this surfaces as
            // ArgumentOutOfRangeException while LastValue stays 0.
            Assert.Throws<ArgumentOutOfRangeException>(() => readOnly.Write(1));
            Assert.Equal(0, readOnly.LastValue);
            Assert.Throws<IOException>(() => new AnySetting("NO_SUCH_SETTING") { Commander = _commander }.Read());
            // A setting with no Commander fails with IOException instead of a null reference.
            Assert.Throws<IOException>(() => new AscanSamples().Write(2048));
        }

        [Fact]
        public void SettingsGoOnTheWireInTheDeviceFormat()
        {
            var coarse = new CoarseGainDb { Commander = _commander };
            // These pairs pin the stage encoding: -20 dB gives "1 0 0" and 40 dB gives "0 1 1",
            // and reading back gives 40.
            coarse.Write(-20);
            Assert.Equal("1 0 0", OnDevice(Mnemonics.FixedGainStages));
            coarse.Write(40);
            Assert.Equal("0 1 1", OnDevice(Mnemonics.FixedGainStages));
            Assert.Equal(40, coarse.Read());

            var halfCycles = new PulseDurationHalfCycles { Commander = _commander };
            halfCycles.Write(3);
            // Three half-cycles are stored as 3 / 2 = "1.5", and reading converts back to 3.
            Assert.Equal("1.5", OnDevice(Mnemonics.PulseDuration));
            Assert.Equal(3, halfCycles.Read());

            var transducer = new RxTxCombined { ValidValueSet = new ValidValueRangeInt(0, 1), Commander = _commander };
            transducer.Write((int)RxTxCombined.V.SPLIT);
            Assert.Equal("SPLIT", OnDevice(Mnemonics.ZonderMode));
            Assert.Equal((int)RxTxCombined.V.SPLIT, transducer.Read());
        }

        [Fact]
        public void SyncSourceAndMeasuringIntervalShareTheirMnemonic()
        {
            var interval = new MeasuringIntervalUs { Commander = _commander };
            var source = new SynchronizationSource { ValidValueSet = new ValidValueRangeInt(0, 3), Commander = _commander };
            // The interval write puts "INTERNAL 500" on the shared mnemonic, which the source also
            // reads as INTERNAL.
            interval.Write(500);
            Assert.Equal("INTERNAL 500", OnDevice(Mnemonics.SourceSync));
            Assert.Equal(500, interval.Read());
            Assert.Equal((int)SynchronizationSource.V.INTERNAL, source.Read());

            source.Write((int)SynchronizationSource.V.TTL);
            Assert.Equal("TTL", OnDevice(Mnemonics.SourceSync));
            Assert.Equal((int)SynchronizationSource.V.TTL, source.Read());
            // After "TTL" there is no number to parse, so the interval reads 0.
            Assert.Equal(0, interval.Read());
            // The source may not write INTERNAL itself; only the interval setting, which supplies
            // the period, writes it.
            Assert.Throws<ArgumentOutOfRangeException>(() => source.Write((int)SynchronizationSource.V.INTERNAL));
        }

        [Fact]
        public void ReadOnlySettingsReadTheDeviceStringsAndRefuseWrites()
        {
            var serialNumber = new SerialNumber { Commander = _commander };
            Assert.Equal(1560001, serialNumber.Read());
            Assert.Equal((int)HardwareVersion.V.A1560, new HardwareVersion { Commander = _commander }.Read());
            Assert.Equal((int)FirmwareVersion.V.V20, new FirmwareVersion { Commander = _commander }.Read());
            Assert.Equal((int)ProtocolVersion.V.V03, new ProtocolVersion { Commander = _commander }.Read());
            Assert.Equal((int)TgcMode.V.BYPASS, new TgcMode { Commander = _commander }.Read());

            // A read-only setting refuses Write locally, and the device string stays "1560001".
            Assert.Throws<NotSupportedException>(() => serialNumber.Write(1));
            Assert.Equal("1560001", OnDevice(Mnemonics.SerialNumber));
        }
    }
}
