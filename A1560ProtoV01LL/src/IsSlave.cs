/*
 * Defines the master/slave mode parameter, where V maps MASTER to 1 and SLAVE to 0. Its
 * ValidValueSet starts null.
 */
namespace A1560ProtoV01LL
{
    public class IsSlave : ParameterProperties.ParameterProp
    {
        protected override string Mnemonic => Mnemonics.MasterSlaveMode;
        public enum V
        {
            MASTER = 1,
            SLAVE = 0
        }
        public override ValidValueRange.IKnowValidValues<int> ValidValueSet { get; set; }
    }
}
