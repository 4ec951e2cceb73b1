using System.Collections.Generic;

namespace Flamingo.Common.MessageProcessing
{

    /// <summary>
    /// Байт утилиталары
    /// </summary>
    public static class ByteUtils
    {
        /// <summary>
        /// Делит массив байт на <paramref name="maxPartSize"/>
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="maxPartSize">Размер части</param>
        /// <returns>Массив байт на блоки известного размера</returns>
        public static byte[][] DevideByteArray(byte[] data, int maxPartSize)
        {
            // Below the limit, the input array itself is returned as the only part, without a
            // copy. Empty input therefore yields one empty part.
            if (data.Length < maxPartSize) return new[] { data };

            var parts = new List<byte[]>();

            var part = new byte[maxPartSize];

            var partIndex = 0;

            // maxPartSize must be positive, or the modulo here divides by zero. Example: 300 bytes
            // split by 128 gives parts of 128, 128 and 44.
            for (var i = 0; i < data.Length; ++i)
            {
                partIndex = i % maxPartSize;
                part[partIndex] = data[i];

                if (partIndex == maxPartSize - 1 || i == data.Length - 1)
                {
                    parts.Add(part);
                    // The next buffer is sized to the remaining bytes, so the last part is never
                    // padded. The zero-length buffer created after the final byte is never added.
                    part = new byte[data.Length - i - 1 > maxPartSize ? maxPartSize : data.Length - i - 1];
                }
            }

            return parts.ToArray();
        }
    }
}
