/*
 * ZIP format constants: header signatures, fixed record sizes, compression methods 0 (stored) and
 * 8 (deflate), version 20, and buffer sizes. LocalHeaderTailSize is 26 because it is
 * LocalHeaderSize 30 minus the 4-byte signature.
 */
namespace ZipFormat {
    internal static class ZipConstants {
        public const int LocalHeaderSignature = 67324752;
        public const int LocalHeaderSize = 30;
        public const int LocalHeaderTailSize = 26;
        public const int EndRecordSize = 22;
        public const int EndOfCentralDirSignature = 101010256;
        public const int CentralDirSignature = 33639248;
        public const ushort CompressionDeflate = 8;
        public const ushort VersionNeeded = 20;
        public const ushort VersionMadeBy = 20;
        public const ushort CompressionStored = 0;
        public const ushort DosDate = 17492;
        public const int ChunkSize = 256000;
        /// <summary>
        /// 32767 equals short.MaxValue.
        /// </summary>
        public const int MaxSegmentSize = 32767;
    }
}
