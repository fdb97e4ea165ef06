/*
 * Defines the high-pass filter number parameter under the HighPassNumber mnemonic, with a range of
 * 0 to 3.
 */
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class HiPassFilterNo : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.HighPassNumber;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 3);
    }
}
