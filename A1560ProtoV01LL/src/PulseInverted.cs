/*
 * Sets the pulse polarity flag under the ZonderReversePolarity mnemonic, exchanging the enum names
 * "ON" and "OFF" as text in both directions.
 */
using System;
namespace A1560ProtoV01LL
{
    public class PulseInverted : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.ZonderReversePolarity;
        public enum V
        {
            OFF = 0,
            ON = 1
        }

        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
        protected override string ConvertToProtocolValue(int value)
        {
            // A value outside V, such as 2, is sent as its digits, because enum ToString falls
            // back to the number.
            return ((V)value).ToString();
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            return (int)Enum.Parse(typeof(V), value);
        }
    }
}
