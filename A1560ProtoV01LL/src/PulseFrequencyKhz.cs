namespace A1560ProtoV01LL
{
    public class PulseFrequencyKhz : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.PulseFrequency;
        /// <summary>
        /// Range is 25 kHz to 10 MHz, expressed in kHz.
        /// </summary>
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; } = new ValidValueRange.ValidValueRangeInt(25, 10000);
    }
}
