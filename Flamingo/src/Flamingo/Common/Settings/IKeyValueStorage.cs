namespace Flamingo.Common.Settings
{
    /// <summary>
    /// Key-value persistence. Set alone may not survive until Flush is called.
    /// </summary>
    public interface IKeyValueStorage
    {
        /// <summary>
        /// Gets an by key. If there is no data under this key we will return default value of this type.
        /// </summary>
        /// <returns>The data under the selected key.</returns>
        /// <param name="key">Key under which the data is stored.</param>
        /// <param name="defaultValue">Value returned when there is no data under this key.</param>
        /// <typeparam name="T">Type of data that stored under this key.</typeparam>
        T Get<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// Store object T under the selected string key.
        /// </summary>
        /// <param name="key">Key under which data need to be stored.</param>
        /// <param name="value">Data that need to be stored</param>
        /// <typeparam name="T">Type of the object we need to save here</typeparam>
        void Set<T>(string key, T value);

        /// <summary>
        /// Removes the data under specified key.
        /// </summary>
        /// <param name="key">Key to remove.</param>
        void Remove(string key);

        /// <summary>
        /// Stores all the changes in non volatile memory on the device.
        /// </summary>
        void Flush();
    }
}
