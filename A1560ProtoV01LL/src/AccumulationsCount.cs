/*
 * Defines the accumulations count as a device parameter under the AccumulationsCount mnemonic,
 * with a range of 0 to 8.
 */
namespace A1560ProtoV01LL
{
    public class AccumulationsCount : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.AccumulationsCount;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 8);
    }
}
