/*
 * Defines the pulse amplitude parameter in Vpp. Its ValidValueSet has no initializer and starts
 * null.
 */
namespace A1560ProtoV01LL
{
    public class PulseAmplitudeVpp : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.PulseAmplitude;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
    }
}
