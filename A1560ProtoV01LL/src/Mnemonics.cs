namespace A1560ProtoV01LL
{
    /// <summary>
    /// Control-port mnemonics: settings are read as "MNEMONIC?" and written as "MNEMONIC value";
    /// Start, Stop, Flush, Trigger (one-shot) are commands sent alone.
    /// </summary>
    public static class Mnemonics
    {
        /// <summary>
        /// Settings are read as "MNEMONIC?" and written as "MNEMONIC value". The final four are
        /// sent without a value.
        /// </summary>
        public const string AccumulationsCount = "ACCUMULATIONS_COUNT";
        public const string AccumulationConstantDelay = "ACCUMULATION_CONSTANT_DELAY";
        public const string AccumulationRandomDelay = "ACCUMULATION_RANDOM_DELAY";
        public const string AscanLength = "ASCAN_LENGTH";
        public const string PingPong = "PING_PONG";
        public const string FixedGainStages = "FIXED_GAIN_STAGES";
        public const string UartDebug = "UART_DEBUG";
        public const string TvgBypass = "TVG_BYPASS";
        public const string TvgMode = "TVG_MODE";
        /// <summary>
        /// FIRMWARE_VERSION, DEVICE_TYPE and DEVICE_PROTOCOL are only read, by the version classes.
        /// </summary>
        public const string FirmwareVersion = "FIRMWARE_VERSION";
        public const string DeviceType = "DEVICE_TYPE";
        public const string DeviceProtocol = "DEVICE_PROTOCOL";
        public const string SerialNumber = "SERIAL_NUMBER";
        public const string HighPassCutoff = "HIGH_PASS_CUTOFF";
        public const string HighPassNumber = "HIGH_PASS_NUMBER";
        public const string MasterSlaveMode = "MASTER_SLAVE_MODE";
        public const string PulseAmplitude = "PULSE_AMPLITUDE";
        public const string DampDuration = "DAMP_DURATION";
        public const string PulseDuration = "PULSE_DURATION";
        public const string PulseFrequency = "PULSE_FREQUENCY";
        public const string ZonderEnable = "ZONDER_ENABLE";
        public const string ZonderReversePolarity = "ZONDER_REVERSE_POLARITY";
        public const string ZonderMode = "ZONDER_MODE";
        public const string SamplingFrequency = "SAMPLING_FREQUENCY";
        public const string SourceSync = "SOURCE_SYNC";
        // The same text as SynchronizationSource.V.INTERNAL.
        public const string Internal = "INTERNAL";
        public const string Debug = "DEBUG";
        /// <summary>
        /// Sent by SetNewIp with the address as its value.
        /// </summary>
        public const string NewIp = "NEW_IP";
        public const string Start = "START";
        public const string Stop = "STOP";
        public const string Flush = "FLUSH";
        /// <summary>
        /// Start sends this in triggering mode 0 to ask for one scan. Every other mode sends START.
        /// </summary>
        public const string Trigger = "TRIGGER";
    }
}
