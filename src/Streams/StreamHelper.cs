/*
 * Shared stream and serialization helpers: base64 object round trips through SerializationHelper,
 * buffered and size-capped stream copies, length-prefixed byte arrays and UTF-8 strings over
 * BinaryReader and BinaryWriter, and gzip-compressed BinaryFormatter files. The length-prefixed
 * methods share one format, a 32-bit length followed by that many bytes, so data written by
 * WriteString reads back with ReadString or TryReadString.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using App.TraceHelpers;
using Serialization;
using Serialization2;
using vz;

namespace Streams
{
    internal static class StreamHelper
    {
        private const int BufferSize = 65536;

        /// <summary>
        /// Shared by every DrainStream call. Its contents are written but never read, so
        /// overlapping callers do not affect each other's results.
        /// </summary>
        private static byte[] _discardBuffer = new byte[256000];

        public static string FormatObject(object value)
        {
            return SerializationHelper.SerializeToBase64(value);
        }

        public static object TryReadValue(string text, out bool success, uint maxLength)
        {
            Exception error;
            object result;
            // Deserialization errors are logged at Verbose and not thrown. success reports the
            // outcome, and the returned object is whatever SerializationHelper produced.
            success = SerializationHelper.TryDeserializeFromBase64(text, out result, out error, maxLength);
            if (error != null)
            {
                TraceHelper.LogInfo(LogLevel.Verbose, error.ToString());
            }
            return result;
        }

        public static object ReadValue(string text)
        {
            Exception error;
            object result = SerializationHelper.DeserializeFromBase64(text, out error);
            if (error != null)
            {
                TraceHelper.LogInfo(LogLevel.Verbose, error.ToString());
            }
            return result;
        }

        public static void CopyStream(Stream source, Stream destination)
        {
            CopyStreamBuffered(source, destination, BufferSize);
        }

        public static void CopyStreamBuffered(Stream source, Stream destination, int bufferSize)
        {
            CopyStreamWithBuffer(source, destination, new byte[bufferSize]);
        }

        public static void CopyStreamWithBuffer(Stream source, Stream destination, byte[] buffer)
        {
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        public static bool CopyStreamLimited(Stream source, Stream destination, ref uint totalBytes, uint maxBytes)
        {
            return CopyStreamLimitedWithBuffer(source, destination, new byte[BufferSize], ref totalBytes, maxBytes);
        }

        /// <summary>
        /// totalBytes is passed by reference and keeps growing across calls, so one budget can span
        /// several streams. A chunk that pushes the total past maxBytes is counted but not written,
        /// and false is returned. Example: with maxBytes 100 and totalBytes 90, a 20-byte read
        /// makes 110, so the call returns false with those 20 bytes unwritten. Reaching the end of
        /// the source returns true.
        /// </summary>
        public static bool CopyStreamLimitedWithBuffer(Stream source, Stream destination, byte[] buffer, ref uint totalBytes, uint maxBytes)
        {
            while (true)
            {
                int read = source.Read(buffer, 0, buffer.Length);
                if (read == 0)
                {
                    return true;
                }

                totalBytes += (uint)read;
                if (totalBytes > maxBytes)
                {
                    return false;
                }

                destination.Write(buffer, 0, read);
            }
        }

        public static byte[] ReadExactBytes(Stream source, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            // Stream.Read may return fewer bytes than requested, so the loop runs until count
            // bytes have arrived. A stream that ends first throws EndOfStreamException.
            while (offset < count)
            {
                int read = source.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return buffer;
        }

        public static bool TryReadBytes(BinaryReader reader, out byte[] bytes, uint maxLength)
        {
            bytes = null;
            int length = reader.ReadInt32();
            // A maxLength of 0 means no limit. Example: with maxLength 1024 and a length prefix of
            // 2000, the method returns false with bytes null, having consumed only the four-byte
            // prefix.
            if (maxLength > 0u && length > (long)maxLength)
            {
                return false;
            }

            // BinaryReader.ReadBytes returns fewer bytes when the stream ends early, so the array
            // can be shorter than length.
            bytes = reader.ReadBytes(length);
            return true;
        }

        public static byte[] ReadByteArray(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return reader.ReadBytes(length);
        }

        public static bool TryReadString(BinaryReader reader, out string value, uint maxLength)
        {
            value = null;
            byte[] bytes;
            if (!TryReadBytes(reader, out bytes, maxLength))
            {
                return false;
            }

            value = Encoding.UTF8.GetString(bytes);
            return true;
        }

        public static string ReadString(BinaryReader reader)
        {
            byte[] bytes = ReadByteArray(reader);
            return Encoding.UTF8.GetString(bytes);
        }

        public static void WriteByteArray(BinaryWriter writer, byte[] bytes)
        {
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public static void WriteString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteByteArray(writer, bytes);
        }

        public static void DrainStream(Stream source)
        {
            int read;
            do
            {
                read = source.Read(_discardBuffer, 0, _discardBuffer.Length);
            }
            while (read != 0);
        }

        public static void SaveCompressedObject(string path, object value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (Stream file = File.Open(path, FileMode.Create, FileAccess.Write))
            {
                // The inner using closes the GZipStream first, which writes its trailer before the
                // file is closed. FileMode.Create replaces any existing file.
                using (GZipStream compressed = new GZipStream(file, CompressionMode.Compress, false))
                {
                    formatter.Serialize(compressed, value);
                }
            }
        }

        public static object LoadCompressedObject(string path)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // Type binding during deserialization goes through AllowedTypesBinder.
            formatter.Binder = new AllowedTypesBinder();
            using (Stream file = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                using (GZipStream compressed = new GZipStream(file, CompressionMode.Decompress))
                {
                    return formatter.Deserialize(compressed);
                }
            }
        }
    }
}
