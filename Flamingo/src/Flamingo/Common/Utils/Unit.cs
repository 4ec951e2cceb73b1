namespace Flamingo.Common.Utils
{
    /// <summary>Unit struct to use as result from functions that have end in Either.</summary>
    public enum Unit
    {
        /// <summary>The nothing.</summary>
        Nothing
    }
}
