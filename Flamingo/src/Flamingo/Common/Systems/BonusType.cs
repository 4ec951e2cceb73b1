namespace Flamingo.Common.Systems
{
    /// <summary>
    /// Типы вознаграждения
    /// </summary>
    public enum BonusType
    {
        /// <summary>
        /// Code may depend on member order, because enum values are numbered by position.
        /// </summary>
        Daily,
        Facebook,
        Unknown
    }
}
