/*
 * Turns objects into compressed Base-64 text and back. SerializeToBase64 runs BinaryFormatter into
 * a GZip stream; the deserialize path decodes the Base-64, decompresses and deserializes.
 * TryDeserializeFromBase64 installs a type-forwarding binder and runs DeserializeCore. On a
 * DeploymentErrorException for non-serializable members it retries once through
 * DeserializeAsExceptionType, which uses exception surrogates. DeserializeCore can cap the
 * decompressed size before any object is built.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Deployment2;
using Keys;

namespace Serialization
{
    internal static class SerializationHelper
    {
        private static bool m_serializationEnabled;

        internal static bool SerializationEnabled
        {
            get { return m_serializationEnabled; }
            set { m_serializationEnabled = value; }
        }

        /// <summary>
        /// Serializes a given .NET object and returns a Base-64 encoded string.
        /// 
        /// The Types of objects that are serializable are restricted to thoses that are 
        /// attributed with serialization metadata.  
        /// </summary>
        /// <param name="obj">The .NET object to serialize</param>
        public static string SerializeToBase64(object obj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream mem = new MemoryStream();
            using (mem)
            {
                // A GZip stream is used to decrease the size of the
                // serialized data.
                using (GZipStream zip = new GZipStream(mem, CompressionMode.Compress, true))
                {
                    // The GZip stream was opened with leaveOpen true, so mem stays usable after it
                    // closes. Close must run before mem is read, so that the compressed trailer is
                    // written.
                    formatter.Serialize(zip, obj);
                    zip.Close();
                    mem.Seek(0, SeekOrigin.Begin);

                    return System.Convert.ToBase64String(mem.ToArray());
                }
            }
        }

        /// <summary>
        /// Deserializes an object that was previously serialized by calling the SerializeToBase64 method.  
        /// </summary>
        /// <param name="value">Base-64 expression that represents the serialized object.</param>
        public static object DeserializeFromBase64(string value, out Exception seError)
        {
            object deserObj = null;
            // A limit of 0 skips the size check, so the core either succeeds or throws. seError is
            // set only when the surrogate retry ran, because every other failure is rethrown.
            TryDeserializeFromBase64(value, out deserObj, out seError, 0);
            return deserObj;
        }

        /// <summary>
        /// Deserializes an object that was previously serialized by calling the SerializeToBase64 method.
        /// If the resulting uncompressed size is greater than allowedMaxObjectSize, this function returns false.
        /// </summary>
        /// <param name="value">Base-64 expression that represents the serialized object.</param>
        /// <param name="outDeserializedObject">the deserialized object if successful</param>
        /// <param name="outSerializationError">exception returned when deserialize threw</param>
        /// <param name="allowedMaxObjectSize">maximum allowed size of the uncompressed data,
        ///                                    or 0 to skip the check</param>
        public static bool TryDeserializeFromBase64(string value,
                                       out object outDeserializedObject,
                                       out Exception outSerializationError,
                                       UInt32 allowedMaxObjectSize)
        {
            outDeserializedObject = null;
            outSerializationError = null;

            BinaryFormatter formatter = new BinaryFormatter();

            // The binder is set before the first attempt, so type resolution on the first pass
            // goes through TypeForwardingBinder.
            formatter.Binder = new Microsoft.Web.Deployment.Base64EncodingHelper.TypeForwardingBinder();

            // This decode sits outside the try, so malformed Base-64 throws FormatException
            // unwrapped.
            byte[] data = System.Convert.FromBase64String(value);

            bool gSuccess;

            try
            {
                // A false result means the decompressed size went past the limit. It is returned
                // without an error.
                gSuccess = DeserializeCore(formatter, data, out outDeserializedObject, allowedMaxObjectSize);
            }
            catch (Exception ex)
            {
                // The error is handed back only on the retry path. The retry's own result is
                // returned, and its exceptions propagate unwrapped. Other deployment errors are
                // rethrown unchanged, and any other exception becomes a DeploymentErrorException
                // with KeyCode.InvalidPackage.
                outSerializationError = ex;

                // An exception may contain non-serializable members,
                // in which case deserialize can throw. Retry the deserialization
                // with the exception surrogates in that case.
                DeploymentErrorException deploymentError = ex as DeploymentErrorException;
                if (deploymentError != null)
                {
                    if (deploymentError.ErrorCode == KeyCode.NonSerializableMembers)
                    {
                        gSuccess = DeserializeAsExceptionType(allowedMaxObjectSize, formatter, data, out outDeserializedObject);
                        return gSuccess;
                    }
                    throw deploymentError;
                }
                throw new DeploymentErrorException(KeyCode.InvalidPackage, ex, string.Empty);
            }

            return gSuccess;
        }

        private static bool DeserializeAsExceptionType(UInt32 allowedMaxObjectSize, BinaryFormatter formatter,
                                                      byte[] data, out object outDeserializedObject)
        {
            // Reuses the caller's formatter and replaces its surrogate selector and binder, so on
            // this second pass Exception and IOException are rebuilt through the surrogate.
            var surrogateSelector = new SurrogateSelector();
            var surrogate = new Microsoft.Web.Deployment.Base64EncodingHelper.ExceptionSerializationSurrogate();
            StreamingContext streamingContext = new StreamingContext(StreamingContextStates.All);

            surrogateSelector.AddSurrogate(typeof(Exception), streamingContext, surrogate);
            surrogateSelector.AddSurrogate(typeof(IOException), streamingContext, surrogate);
            formatter.SurrogateSelector = surrogateSelector;

            formatter.Binder = new Microsoft.Web.Deployment.Base64EncodingHelper.ExceptionTypesSerializationBinder();

            bool gSuccess = DeserializeCore(formatter, data, out outDeserializedObject, allowedMaxObjectSize);
            return gSuccess;
        }

        private static bool DeserializeCore(BinaryFormatter formatter, byte[] data, out object obj, UInt32 allowedMaxObjectSize)
        {
            obj = null;

            MemoryStream memInput = new MemoryStream(data);
            using (memInput)
            {
                // Decompress the serialized data.
                using (GZipStream zip = new GZipStream(memInput, CompressionMode.Decompress))
                {
                    // With a limit, the stream is decompressed into memory in 64 KiB blocks and
                    // the total is checked after each block. At most one block past the limit is
                    // buffered before false is returned. With a limit of 100000, the first block
                    // brings the total to 65536 and the second to 131072, which exceeds the limit,
                    // so false is returned and obj stays null. A total exactly equal to the limit
                    // is accepted.
                    if (allowedMaxObjectSize > 0)
                    {
                        byte[] ab = new byte[64 * 1024];
                        MemoryStream outDummy = new MemoryStream();
                        using (outDummy)
                        {
                            // Read the input stream to check the byte size of the
                            // decompressed data.
                            int cb = 0;
                            // Unsigned 64-bit, so the running total cannot overflow before it is
                            // compared with the 32-bit limit.
                            UInt64 cbTotalRead = 0;
                            do
                            {
                                cb = zip.Read(ab, 0, ab.Length);
                                cbTotalRead += (UInt64)cb;

                                // Compare the size of the decompressed data read so far with
                                // the allowed maximum after each block.
                                if (cbTotalRead > allowedMaxObjectSize)
                                {
                                    return false;
                                }

                                if (cb > 0)
                                {
                                    outDummy.Write(ab, 0, cb);
                                }

                            } while (cb > 0);

                            outDummy.Flush();
                            // Rewinds the buffered copy so that deserialization starts at its
                            // first byte.
                            outDummy.Seek(0, SeekOrigin.Begin);

                            obj = formatter.Deserialize(outDummy);
                            return true;
                        }
                    }

                    // Deserialize the object directly from the gzip stream.
                    {
                        // Without a limit, the object is read straight from the decompressing
                        // stream, with no bound on its size.
                        obj = formatter.Deserialize(zip);                            
                    }
                    return true;
                }
            }
        }
    }
}
