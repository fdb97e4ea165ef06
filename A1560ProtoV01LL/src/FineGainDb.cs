/*
 * Defines the fine gain in dB, sent under the TvgBypass mnemonic with a range of 0 to 40.
 */
namespace A1560ProtoV01LL
{
    public class FineGainDb : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.TvgBypass;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 40);
    }
}
