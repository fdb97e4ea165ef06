/*
 * Defines the pulse damping duration in ns under the DampDuration mnemonic, with a range of 0 to
 * int.MaxValue.
 */
namespace A1560ProtoV01LL
{
    public class PulseDampDurationNs : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.DampDuration;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, int.MaxValue);
    }
}
