/*
 * Decodes the device-type reply into V. Exact names are matched first, and unlisted variants fall
 * back to a prefix test for HF, LF and Air, in that order. Writing is refused with
 * NotSupportedException, and the valid range spans all of int.
 */
using System;
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class HardwareVersion : ParameterProperties.ParameterProp
    {
        public enum V
        {
            /// <summary>
            /// The members after UnknownHardwareVersion are numbered implicitly, from 1 for A1560
            /// to 6 for A1560Air800. Inserting or reordering members therefore changes the numbers
            /// this conversion returns.
            /// </summary>
            UnknownHardwareVersion = 0,
            A1560,
            A1560Lf,
            A1560Air,
            A1560Hf,
            A1560Uhf       ,
            A1560Air800
        }
        protected override string Mnemonic => Mnemonics.DeviceType;
        protected override int ConvertFromProtocolValue(string value)
        {
            V version;
            switch (value)
            {
                case "A1560":
                    version =  V.A1560; break;
                case "A1560-LF":
                    version = V.A1560Lf; break;
                case "A1560-Air":
                    version = V.A1560Air; break;
                case "A1560-Air800":
                    version = V.A1560Air800; break;
                case "A1560-HF":
                    version = V.A1560Hf; break;
                case "A1560-UHF":
                    version = V.A1560Uhf; break;
                default:

                    // For example, "A1560-Air900" maps to A1560Air. A UHF name with a suffix
                    // matches none of the prefixes and gives UnknownHardwareVersion.
                    if (value.StartsWith("A1560-HF")) { version = V.A1560Hf; break; }
                    if (value.StartsWith("A1560-LF")) { version = V.A1560Lf; break; }
                    if (value.StartsWith("A1560-Air")) { version = V.A1560Air; break; }
                    version = V.UnknownHardwareVersion; break;
            }
            return (int)version;
        }
        protected override string ConvertToProtocolValue(int value)
        {
            throw new NotSupportedException("Hardware Version is a hard-wired value and cannot be changed");
        }

        public override IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRangeInt(Int32.MinValue, Int32.MaxValue);
    }
}
