/*
 * Adapts JsonConvert with default settings to ISerializer. The stream overload reads the stream to
 * its end and disposes it along with the reader before parsing the text.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Network
{
    /// <summary>
    /// ISerializer over Json.NET; the DTOs name their JSON fields with JsonProperty.
    /// </summary>
    public class JsonNetSerializer : ISerializer
    {
        public T Deserialize<T>(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return Deserialize<T>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// The input "null" gives null for a reference type.
        /// </summary>
        public T Deserialize<T>(string strData)
        {
            return JsonConvert.DeserializeObject<T>(strData);
        }

        public object Deserialize(Type type, string strData)
        {
            return JsonConvert.DeserializeObject(strData, type);
        }

        public string Serialize(object dto)
        {
            return JsonConvert.SerializeObject(dto);
        }
    }
}
