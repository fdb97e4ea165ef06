/*
 * Maps a device parameter, named by a mnemonic, onto read and write commands sent through a
 * PortCommander. Read builds a read command, runs it and converts the returned text into TValue.
 * Write checks the value against ValidValueSet, converts it to text and sends a write command.
 * Both store the value in LastValue only after the command reports it was executed. Subclasses
 * supply the mnemonic and, for each value type, the text conversions.
 */
using System;
using System.IO;
using PortClientLibrary;
using PortClientLibrary.Ports;
using ValidValueRange;
using System.Globalization;

namespace ParameterProperties
{
    public abstract class ParameterPropTemplate<TValue> : IParameterPropWithCommander
        where TValue : IComparable
    {
        #region Abstract
        protected abstract string Mnemonic { get; }
        protected abstract TValue ConvertFromProtocolValue(string value);

        #endregion

        #region Virtual methods
        public virtual IKnowValidValues<TValue> ValidValueSet { get; set; }

        protected virtual string ConvertToProtocolValue(TValue value)
        {
            return value.ToString();
        }

        #endregion

        #region IParameterPropWithCommander
        /// <summary>
        /// Must be set before Read or Write, which throw IOException while it is null.
        /// </summary>
        public PortCommander Commander { private get; set; }
        #endregion

        public bool HasSetterOnly { get; protected set; }
        public TValue LastValue { get; private set; }

        public virtual TValue Read()
        {
            if (Commander == null) { throw new IOException("No connection with the control port had been established"); }

            // Write-only parameters are never queried: the caller gets default(TValue), such as 0
            // for int, and LastValue is left unchanged.
            if (HasSetterOnly) { return default(TValue); }

            var readCommand = Command.ReadCommand(Mnemonic);

            Commander.PerformCommand(readCommand);
            if (!readCommand.IsExecuted) { throw new IOException(); }
            LastValue = ConvertFromProtocolValue(readCommand.Value);
            return LastValue;
        }

        public virtual void Write(TValue value)
        {
            if (Commander == null) { throw new IOException("No connection with the control port had been established"); }
            // A value outside ValidValueSet is rejected before any command reaches the port.
            if (!Accepts(value)) { throw new ArgumentOutOfRangeException(GetType().Name); }
            // Surrounding whitespace is trimmed from the converted text before it goes into the
            // command.
            var writeCommand = Command.WriteCommand(Mnemonic, ConvertToProtocolValue(value).Trim());

            Commander.PerformCommand(writeCommand);
            // A command the port did not execute is reported as an out-of-range value, and
            // LastValue keeps its previous value.
            if (!writeCommand.IsExecuted) { throw new ArgumentOutOfRangeException(GetType().Name); }
            LastValue = value;
        }

        public bool Accepts(TValue value)
        {
            return ValidValueSet.Contains(value);
        }
    }

    public abstract class ParameterProp : ParameterPropTemplate<int>
    {
        protected override int ConvertFromProtocolValue(string value)
        {
            return int.Parse(value);
        }
    }

    public abstract class ParameterPropString : ParameterPropTemplate<string>
    {
        protected override string ConvertFromProtocolValue(string value)
        {
            return value;
        }
    }

    public abstract class ParameterPropFloat : ParameterPropTemplate<float>
    {
        protected override string ConvertToProtocolValue(float value)
        {
            // en-GB uses '.' as the decimal separator, so 2.5f is sent as "2.5" whatever the
            // machine's current culture.
            var ci = CultureInfo.CreateSpecificCulture("en-GB");
            return value.ToString(ci);
        }
        protected override float ConvertFromProtocolValue(string value)
        {
            // Parsing uses the same culture as formatting, so "2.5" read back from the port
            // becomes 2.5f.
            var ci = CultureInfo.CreateSpecificCulture("en-GB");
            return Single.Parse(value, ci);
        }
    }

    public abstract class ParameterPropUint : ParameterPropTemplate<uint>
    {
        protected override uint ConvertFromProtocolValue(string value)
        {
            return uint.Parse(value);
        }
    }

    public abstract class ParameterPropBool : ParameterPropTemplate<bool>
    {
        protected ParameterPropBool()
        {
            // Booleans need no range setup by subclasses: both false and true are accepted by
            // Accepts.
            ValidValueSet = new ValidValueList<bool> { false, true };
        }
        protected override bool ConvertFromProtocolValue(string value)
        {
            return bool.Parse(value);
        }
    }
}
