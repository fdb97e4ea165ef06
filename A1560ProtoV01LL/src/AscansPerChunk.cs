/*
 * Defines the ascans-per-chunk parameter, which is sent under the PingPong mnemonic with a range
 * of 0 to 16000.
 */
namespace A1560ProtoV01LL
{
    public class AscansPerChunk : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.PingPong;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 16000);
    }
}
