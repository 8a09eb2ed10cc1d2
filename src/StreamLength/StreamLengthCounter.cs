/*
 * Reads a stream to its end in 64 KB blocks, feeding each block to a Crc32Calculator, and returns
 * the calculator's Value. A null stream returns 0.
 */
namespace StreamLength
{
    using System.IO;
    using Crc;

    internal class StreamLengthCounter
    {
        public static long ComputeLength(Stream stream)
        {
            if (stream == null)
            {
                return 0;
            }

            Crc32Calculator calculator = new Crc32Calculator();
            byte[] inputBytes = new byte[65536];
            int bytesRead = 0;

            do
            {
                bytesRead = stream.Read(inputBytes, 0, inputBytes.Length);
                // The final zero-length read adds no bytes before the loop ends.
                calculator.UpdateRange(inputBytes, 0, bytesRead);
            } while (bytesRead > 0);

            return calculator.Value;
        }
    }
}
