namespace ValidValueRange
{
    /// <summary>
    /// Every int from min to max, both ends included.
    /// </summary>
    public class ValidValueRangeInt : IKnowValidValues<int>
    {
        private readonly int _min;
        private readonly int _max;

        public ValidValueRangeInt(int min, int max)
        {
            _min = min;
            _max = max;
        }

        public bool Contains(int value)
        {
            return value >= _min && value <= _max;
        }
    }
}
