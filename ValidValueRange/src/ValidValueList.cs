using System.Collections.Generic;

namespace ValidValueRange
{
    /// <summary>
    /// The listed values only; filled with a collection initializer.
    /// </summary>
    public class ValidValueList<T> : List<T>, IKnowValidValues<T>
    {
    }

    public class ValidValueListInt : ValidValueList<int>
    {
    }
}
