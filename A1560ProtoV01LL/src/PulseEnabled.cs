/*
 * Switches the pulse on or off under the ZonderEnable mnemonic, sending the enum names "ON" and
 * "OFF" as text and parsing them back.
 */
using System;
namespace A1560ProtoV01LL
{
    public class PulseEnabled : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.ZonderEnable;
        public enum V
        {
            OFF = 0,
            ON = 1
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
        protected override string ConvertToProtocolValue(int value)
        {
            return ((V)value).ToString();
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for text that is
            // neither a V name nor a number.
            return (int)Enum.Parse(typeof(V), value);
        }
    }
}
