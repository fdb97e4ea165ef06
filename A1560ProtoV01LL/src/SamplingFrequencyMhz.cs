/*
 * Defines the sampling frequency in MHz. Its ValidValueSet has no initializer and starts null.
 */
namespace A1560ProtoV01LL
{
    public class SamplingFrequencyMhz : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.SamplingFrequency;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
    }
}
