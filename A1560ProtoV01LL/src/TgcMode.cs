/*
 * Reads the TgcMode reply and parses the names "ON" and "BYPASS" into 1 and 0. Writing throws
 * NotSupportedException, and the range spans all of int.
 */
using System;
using ValidValueRange;

namespace A1560ProtoV01LL
{
    public class TgcMode : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.TvgMode;
        public enum V
        {
            ON = 1,
            BYPASS = 0
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            // Text that is neither a V name nor a number throws ArgumentException.
            return (int)Enum.Parse(typeof(V), value);
        }
        protected override string ConvertToProtocolValue(int value)
        {
            throw new NotSupportedException("Internal parameter TgcMode is readonly");
        }
        public override IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRangeInt(Int32.MinValue, Int32.MaxValue);
    }
}
