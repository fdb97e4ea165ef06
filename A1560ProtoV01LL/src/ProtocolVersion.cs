/*
 * Decodes the device protocol reply by exact string match: "0.0", "0.2" and "0.3" give 1, 2 and 3,
 * and anything else gives 0. Writing is refused, the valid range spans all of int, and Read turns
 * an IOException from the base read into 0, which is UnknownProtocolVersion.
 */
using System;
using System.IO;
using ValidValueRange;
namespace A1560ProtoV01LL
{
    public class ProtocolVersion : ParameterProperties.ParameterProp
    {
        public enum V
        { 
            UnknownProtocolVersion = 0,
            V00,
            V02,
            V03
        }
        protected override string Mnemonic => Mnemonics.DeviceProtocol;
        protected override int ConvertFromProtocolValue(string value)
        {
            var version = V.UnknownProtocolVersion;
            // The three tests are separate ifs, but at most one can match because each compares
            // for equality.
            if (value.Equals("0.0")) { version = V.V00; }
            if (value.Equals("0.2")) { version = V.V02; }
            if (value.Equals("0.3")) { version = V.V03; }
            return (int)version;
        }
        protected override string ConvertToProtocolValue(int value)
        {
            throw new NotSupportedException("Protocol Version is a hard-wired value and cannot be changed");
        }

        public override int Read()
        {
            var version = 0;
            try
            {
                version =  base.Read();
            }
            catch (IOException)
            {
            }
            return version;
        }

        public override IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRangeInt(Int32.MinValue, Int32.MaxValue);
    }
}
