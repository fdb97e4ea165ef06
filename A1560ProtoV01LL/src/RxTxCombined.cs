/*
 * Selects split or combined mode under the ZonderMode mnemonic, exchanging "SPLIT" or "COMBINED"
 * as text. Its ValidValueSet starts null.
 */
using System;

namespace A1560ProtoV01LL
{
    public class RxTxCombined : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.ZonderMode;
        public enum V
        {
            SPLIT = 0,
            COMBINED = 1
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
        protected override string ConvertToProtocolValue(int value)
        {
            return ((V)value).ToString();
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            // Text that is neither a V name nor a number makes Enum.Parse throw ArgumentException.
            return (int)Enum.Parse(typeof(V), value);
        }
    }
}
