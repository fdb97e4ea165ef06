namespace A1560APICOM
{
    /// <summary>
    /// One A-scan as read from the data port.
    /// </summary>
    public class AcquisitionData
    {
        public int Id { get; set; }
        public uint[] Ctp { get; set; }
        public short[] Vector { get; set; }
    }
}
