/*
 * Declares two accumulation timing parameters: one under the constant-delay mnemonic and one under
 * the random-delay mnemonic. Both have a range of 0 to int.MaxValue and use the base class's
 * default value conversions.
 */
namespace A1560ProtoV01LL
{
    public class AccumulationsMeasuringIntervalNs : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.AccumulationConstantDelay;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, int.MaxValue);
    }
    public class AccumulationsMeasuringIntervalRandomizationNs : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.AccumulationRandomDelay;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, int.MaxValue);

    }
}
