/*
 * Reads the serial number as an int under the SerialNumber mnemonic. Writing throws
 * NotSupportedException, and the valid range spans all of int.
 */
using System;
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class SerialNumber : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.SerialNumber;

        protected override int ConvertFromProtocolValue(string value)
        {
            var serialNumber = 0;
            // TryParse leaves 0 when the reply is not a plain integer, so an unreadable serial
            // comes back as 0 instead of throwing.
            Int32.TryParse(value, out serialNumber);
            return serialNumber;
        }
        protected override string ConvertToProtocolValue(int value)
        {
            throw new NotSupportedException("Protocol Version is a hard-wired value and cannot be changed");
        }
        public override IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRangeInt(Int32.MinValue, Int32.MaxValue);
    }
}
