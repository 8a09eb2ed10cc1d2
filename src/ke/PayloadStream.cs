using System;
using System.IO;
using Deployment.Resources;
using PackageReaders;
using Streams;
using zt;

namespace ke
{
    /// <summary>
    /// The content of one object as a package stream carries it: made just after a Payload tag,
    /// it reads the owner's id, then hands out the bytes of the PayloadData chunks that follow,
    /// up to the chunk of length 0. It reads straight from the package stream, so it must be read
    /// to its end before anything else is read from the package.
    /// </summary>
    internal class PayloadStream : Stream
    {
        private readonly PackageStreamReader _source;
        private readonly int _ownerId;
        private int _chunkRemaining;
        private bool _ended;

        public PayloadStream(PackageStreamReader source)
        {
            _source = source;
            _ownerId = source.Reader.ReadInt32();
        }

        /// <summary>
        /// The id of the object the content belongs to.
        /// </summary>
        public int OwnerId
        {
            get { return _ownerId; }
        }

        /// <summary>
        /// A PayloadError record (the writer failed to read the content) is thrown as the error
        /// it carries.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_ended || count == 0)
            {
                return 0;
            }
            BinaryReader reader = _source.Reader;
            while (_chunkRemaining == 0)
            {
                EntryKind entryType = PackageStreamReader.ReadEntryType(reader);
                if (entryType == EntryKind.PayloadData)
                {
                    _chunkRemaining = reader.ReadInt32();
                    if (_chunkRemaining == 0)
                    {
                        _ended = true;
                        return 0;
                    }
                }
                else if (entryType == EntryKind.PayloadError)
                {
                    // The time stamp of the package the writer was making.
                    reader.ReadInt64();
                    throw ReadError(reader);
                }
                else
                {
                    throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnexpectedEntryType, entryType);
                }
            }
            int read = _source.ReadBytes(buffer, offset, Math.Min(count, _chunkRemaining));
            if (read == 0)
            {
                throw new EndOfStreamException();
            }
            _chunkRemaining -= read;
            return read;
        }

        private static Exception ReadError(BinaryReader reader)
        {
            string text;
            bool success = false;
            Exception error = null;
            if (StreamHelper.TryReadString(reader, out text, a.ConnectionLimits.SerializationBufferMaxReadSize))
            {
                error = StreamHelper.TryReadValue(text, out success, a.ConnectionLimits.MaxDeflatedObjectSize) as Exception;
            }
            if (!success || error == null)
            {
                return new zg.DeployException(Keys.KeyCode.ArchiveCorrupted, StringResources.DeserializeLargeStringError, StringResources.DeserializeLargeStringError);
            }
            if (error is Microsoft.Web.Deployment.DeploymentException)
            {
                return error;
            }
            return new Microsoft.Web.Deployment.DeploymentException(error, StringResources.RemoteDeploymentException, DateTime.Now);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
