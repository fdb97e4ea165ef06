/*
 * Converts between half cycles and the device's cycle count with one decimal, for 1 to 32 half
 * cycles.
 */
using System.Globalization;

namespace A1560ProtoV01LL
{
    public class PulseDurationHalfCycles : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.PulseDuration;
        protected override int ConvertFromProtocolValue(string value)
        {
            var cycles = decimal.Parse(value, CultureInfo.InvariantCulture);
            // Parsing uses the invariant culture, so "2.5" reads as 5. The cast truncates, so
            // "2.25" gives 4.
            return (int)(cycles * 2);
        }
        protected override string ConvertToProtocolValue(int value)
        {
            // Multiplying by 5 and then splitting by 10 halves the value with one decimal: 5
            // becomes 25, which is written as "2.5".
            value *= 5;
            return $"{value / 10}.{value % 10}";
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(1, 32);
    }
}
