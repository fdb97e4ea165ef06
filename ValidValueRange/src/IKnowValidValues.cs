namespace ValidValueRange
{
    /// <summary>
    /// A set of values a setting accepts.
    /// </summary>
    public interface IKnowValidValues<T>
    {
        bool Contains(T value);
    }
}
