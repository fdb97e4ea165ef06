/*
 * Splits the setting under the SourceSync mnemonic across two parameters that read the same reply.
 * SynchronizationSource writes an external source by its enum name. MeasuringIntervalUs selects
 * internal sync by writing the Internal mnemonic followed by an interval. DebugMeasuringIntervalUs
 * is a separate parameter under the Debug mnemonic that uses the default conversions.
 */
using System;
using ParameterProperties;

namespace A1560ProtoV01LL
{
    public class SynchronizationSource : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.SourceSync;
        public enum V
        {
            INTERNAL = 0,
            CTP,
            SENSOR,
            TTL
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
        protected override string ConvertToProtocolValue(int value)
        {
            // Internal sync needs an interval, so it is written only through MeasuringIntervalUs.
            if (value == (int)V.INTERNAL)
            {
                throw new ArgumentOutOfRangeException(nameof(SynchronizationSource), V.INTERNAL,
                    "Internal sync should be set viaMeasuringIntervalUs");
            }
            return ((V)value).ToString();
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            // A reply that starts with "INTERNAL" and carries an interval still decodes to
            // INTERNAL instead of failing in Enum.Parse.
            if (value.StartsWith(V.INTERNAL.ToString())) return (int)V.INTERNAL;
            return (int)Enum.Parse(typeof(V), value);
        }
    }

    public class MeasuringIntervalUs : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.SourceSync;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(100, 1000000000);
        protected override string ConvertToProtocolValue(int value)
        {
            return $"{Mnemonics.Internal} {value}";
        }
        protected override int ConvertFromProtocolValue(string value)
        {
            // A reply naming an external source gives 0.
            if (!value.StartsWith(Mnemonics.Internal)) return 0;
            try
            {
                // int.Parse accepts leading whitespace, so the space written by
                // ConvertToProtocolValue survives a round trip: writing 500 reads back as 500. An
                // OverflowException is not caught here.
                return int.Parse(value.Substring(Mnemonics.Internal.Length));
            }
            catch (FormatException)
            {
                return 0;
            }
        }
    }
    public class DebugMeasuringIntervalUs : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.Debug;
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(0, 1000000000);
    }


}
