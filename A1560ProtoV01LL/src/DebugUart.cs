/*
 * Defines the debug UART switch under the UartDebug mnemonic, with range 0 to 1, where V maps
 * Enabled to 1 and Disabled to 0.
 */
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class DebugUart : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.UartDebug;
        public enum V
        {
            Enabled = 1,
            Disabled = 0
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 1);
    }
}
