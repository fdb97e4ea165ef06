namespace PortClientLibrary
{
    /// <summary>
    /// One line for the control port and, once performed, the device's answer to it.
    /// </summary>
    public class Command
    {
        public Command(string text)
        {
            Text = text;
        }

        public string Text { get; }
        public bool IsExecuted { get; internal set; }
        public string Value { get; internal set; }

        public static Command ReadCommand(string mnemonic)
        {
            return new Command(mnemonic + "?");
        }

        public static Command WriteCommand(string mnemonic, string value)
        {
            return new Command(mnemonic + " " + value);
        }
    }
}
