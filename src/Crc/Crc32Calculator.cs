/*
 * Computes the zip CRC-32 checksum incrementally: the static constructor builds the 256-entry
 * table once per process, each instance keeps a running register that starts at all ones, every
 * byte costs one table lookup and shift, and Value returns the register's complement. Bytes may be
 * split across any number of update calls, but their order matters.
 */
namespace Crc
{
    internal class Crc32Calculator
    {
        private static uint[] _generatedTable;

        /// <summary>
        /// The table of the zip checksum (CRC-32, reversed polynomial 0xEDB88320): entry n is the
        /// checksum of the byte n.
        /// </summary>
        static Crc32Calculator()
        {
            _generatedTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint value = n;
                for (int bit = 0; bit < 8; bit++)
                {
                    value = (value & 1) != 0 ? (value >> 1) ^ 0xEDB88320u : value >> 1;
                }
                _generatedTable[n] = value;
            }
        }

        public void UpdateByte(byte inputByte)
        {
            // The register's low byte XORed with the input picks the entry; with the initial
            // register and input 0x41 the index is 0xFF ^ 0x41 = 0xBE.
            uint tableEntry = _generatedTable[(int)(_checksum & 0x000000FF) ^ inputByte];
            _checksum = (_checksum >> 8) ^ tableEntry;
        }

        public void Update(byte[] inputBytes, int length)
        {
            UpdateRange(inputBytes, 0, length);
        }

        public void UpdateRange(byte[] inputBytes, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                UpdateByte(inputBytes[i + offset]);
            }
        }

        public uint Value { get { return ~_checksum; } }

        private uint _checksum = 0xffffffff;
    }
}
