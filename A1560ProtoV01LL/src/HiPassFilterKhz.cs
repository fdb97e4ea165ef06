/*
 * Defines the high-pass cutoff parameter in kHz. Its ValidValueSet has no initializer and starts
 * null.
 */
namespace A1560ProtoV01LL
{
    public class HiPassFilterKhz : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.HighPassCutoff;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
    }
}
