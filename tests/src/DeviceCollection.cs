using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the device stand-in once, on its fixed ports, for the test classes that talk to it;
    /// being one collection, they run one after another.
    /// </summary>
    public class DeviceFixture
    {
        public const string Address = "127.0.0.1";

        public DeviceFixture()
        {
            new A1560Device.Device().Start();
        }
    }

    [CollectionDefinition("Device")]
    public class DeviceCollection : ICollectionFixture<DeviceFixture>
    {
    }
}
