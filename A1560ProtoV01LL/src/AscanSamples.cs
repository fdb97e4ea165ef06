/*
 * Defines the Ascan sample-count parameter, sent under the AscanLength mnemonic with a range of
 * 1024 to 131072.
 */
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class AscanSamples : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.AscanLength;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(1024, 131072);
    }
}
