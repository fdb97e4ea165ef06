/*
 * Converts a coarse gain in dB to three space-separated stage flags sent under the FixedGainStages
 * mnemonic, and converts the flags back to dB. The constructor fixes the valid values to the list
 * -20, 0, 20, 40.
 */
using System;
namespace A1560ProtoV01LL
{
    public class CoarseGainDb : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.FixedGainStages;
        private ValidValueRange.IKnowValidValues<int> _validValueSet;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet
        {
            get => _validValueSet;
            // Assignments are ignored, so the fixed list cannot be replaced from outside.
            set { return; }
        }
        protected override string ConvertToProtocolValue(int value)
        {
            var s1 = value < 0 ? "1" : "0";
            var s2 = value >= 20 ? "1" : "0";
            var s3 = value >= 40 ? "1" : "0";

            // For example, 40 gives "0 1 1", 20 gives "0 1 0", -20 gives "1 0 0" and 0 gives "0 0
            // 0".
            return $"{s1} {s2} {s3}";
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            var valArray = Array.ConvertAll(value.Split(), int.Parse);
            // The first flag counts as -20 and each of the other two as +20, so "0 1 1" reads back
            // as 40. Fewer than three fields throws IndexOutOfRangeException.
            return valArray[0] * -20 + valArray[1] * 20 + valArray[2] * 20;
        }
        public CoarseGainDb()
        {
            _validValueSet = new ValidValueRange.ValidValueListInt{-20, 0, 20, 40}; 
        }
    }
}
