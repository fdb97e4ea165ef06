/*
 * Reads the firmware version string and reduces it to an enum number by its leading major.minor
 * prefix, so a reply such as "1.7.2" becomes 17. Writing is refused with NotSupportedException,
 * and the valid range spans all of int, so any decoded number passes. Read wraps the base read so
 * that an IOException yields 1, the number of V00, instead of failing.
 */
using System;
using System.IO;   // due to read
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class FirmwareVersion : ParameterProperties.ParameterProp
    {
        public enum V
        {
            UnknownFirmwareVersion = 0,
            V00 = 1,
            V13 = 13,
            V14 = 14,
            V15 = 15,
            V16 = 16,
            V17 = 17,
            V18 = 18,
            V19 = 19,
            V20 = 20
        }
        protected override string Mnemonic => Mnemonics.FirmwareVersion;
        protected override int ConvertFromProtocolValue(string value)
        {
            // A reply that matches none of the prefixes stays UnknownFirmwareVersion, which is 0.
            // The checks run top to bottom and stop at the first match.
            V version = V.UnknownFirmwareVersion;
            if (value.StartsWith("0.0")) { version = V.V00; }
            else if (value.StartsWith("1.3")) { version = V.V13; }
            else if (value.StartsWith("1.4")) { version = V.V14; }
            else if (value.StartsWith("1.5")) { version = V.V15; }
            else if (value.StartsWith("1.6")) { version = V.V16; }
            else if (value.StartsWith("1.7")) { version = V.V17; }
            else if (value.StartsWith("1.8")) { version = V.V18; }
            else if (value.StartsWith("1.9")) { version = V.V19; }
            else if (value.StartsWith("2.0")) { version = V.V20; }
            return (int)version;
        }
        protected override string ConvertToProtocolValue(int value)
        {
            throw new NotSupportedException("Firmware Version is a hard-wired value and cannot be changed");
        }
        public override int Read()
        {
            // The method returns this default of 1 when the base read throws IOException; any
            // other exception still propagates to the caller.
            var version = 1;
            try
            {
                version = base.Read();
            }
            catch (IOException)
            {
                //FirmwareVersion is allowed to fail, because we don't know the protocol yet and prior to firmware version 1.1 this command did not exist. Return 1 to proceed.
            }
            return version;
        }

        public override IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRangeInt(Int32.MinValue, Int32.MaxValue);
    }
}
