/*
 * Computes a table-driven CRC-32 over the UTF-8 bytes of a string. The 256-entry table is built
 * once when the type is first used, then GenerateCRC folds each byte into the register through it.
 */
using System.Text;

namespace LansaLix
{
    public static class CoreCRC
    {
        private static readonly uint[] table = BuildTable();

        private static uint[] BuildTable()
        {
            var result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                result[i] = crc;
            }
            return result;
        }

        /// <summary>
        /// CRC-32 of the string's UTF-8 bytes; a null or empty string gives 0, the invalid symbol.
        /// </summary>
        public static uint GenerateCRC(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            // The register starts at all ones and is inverted at the end, as CRC-32 defines.
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }
}
