using System.IO;

namespace Network
{

    /// <summary>
    /// Serializes and deserializes to or from a stream.
    /// </summary>
    public interface ISerializer
    {

        /// <summary>
        /// Deserializes the specified stream.
        /// </summary>
        /// <typeparam name="T">Type of model to be deserialized.</typeparam>
        /// <param name="stream">The stream to read from.</param>
        /// <returns>Deserialized model.</returns>
        T Deserialize<T>(Stream stream);

        /// <summary>
        /// Deserializes the specified string.
        /// </summary>
        /// <typeparam name="T">Type of model to be deserialized.</typeparam>
        /// <param name="strData">The string to deserialize.</param>
        /// <returns>Deserialized model.</returns>
        T Deserialize<T>(string strData);

        /// <summary>
        /// Deserializes the specified string.
        /// </summary>
        /// <param name="type">The target type.</param>
        /// <param name="strData">The string to deserialize.</param>
        /// <returns>Deserialized model.</returns>
        object Deserialize(System.Type type, string strData);

        /// <summary>
        /// Serializes the specified object.
        /// </summary>
        /// <param name="dto">The object to be serialized.</param>
        /// <returns>Serialized data.</returns>
        string Serialize(object dto);
    }
}
