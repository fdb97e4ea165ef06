/*
 * Lets a caller hand a PortCommander to a parameter property.
 */
using PortClientLibrary.Ports;

namespace ParameterProperties
{
    public interface IParameterPropWithCommander
    {
        PortCommander Commander { set; }
    }
}
