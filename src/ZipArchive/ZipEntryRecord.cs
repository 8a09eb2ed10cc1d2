/*
 * Holds one zip package entry's header metadata and reads its data back. A record is filled in one
 * of four ways: parsed from a central directory entry, made as a data-less root directory, written
 * straight into the package through its writer, or taken from a file on disk in a package kept as
 * a folder. How it was filled decides where OpenRawStream reads from: the disk path, the writer's
 * stream, or the reader's stream, in that order. A security descriptor travels in the extra field
 * as a tag, a 16-bit length and UTF-8 text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using App.Temp;
using Archiving2;
using Crc;
using Deployment.Resources;
using StreamProviders;
using Streams2;
using fy;

namespace ZipArchive
{
	internal class ZipEntryRecord
	{
		private const ushort SecurityDescriptorTag = 17492;

		private BinaryReader reader;
		private BinaryWriter writer;
		private string entryName;
		private uint compressedSize;
		private uint uncompressedSize;
		private FileAttributes attributes;
		private ushort lastModTime;
		private ushort lastModDate;
		private uint dataOffset;
		private ushort compressionMethod;
		private uint checksum;
		private uint crc32;
		private byte[] extraField;
		private string storedPath;

		public ZipEntryRecord(BinaryReader reader)
		{
			this.reader = reader;
			// The reader must sit just past a central directory signature, and the fields follow
			// the standard zip central header layout. The three skipped words are version made by,
			// version needed and flags.
			reader.ReadUInt16();
			reader.ReadUInt16();
			reader.ReadUInt16();
			compressionMethod = reader.ReadUInt16();
			lastModTime = reader.ReadUInt16();
			lastModDate = reader.ReadUInt16();
			crc32 = reader.ReadUInt32();
			compressedSize = reader.ReadUInt32();
			uncompressedSize = reader.ReadUInt32();
			ushort nameLength = reader.ReadUInt16();
			ushort extraLength = reader.ReadUInt16();
			ushort commentLength = reader.ReadUInt16();
			// Disk number start and internal attributes are read past and not kept.
			reader.ReadUInt16();
			reader.ReadUInt16();
			// Only the low 15 bits of the external attributes are kept, read as Windows file
			// attributes.
			attributes = (FileAttributes)(reader.ReadUInt32() & 0x7FFFu);
			uint localHeaderOffset = reader.ReadUInt32();
			entryName = Encoding.UTF8.GetString(reader.ReadBytes(nameLength));
			// A name ending in "/" marks a directory. If its attributes lack the flag, they are
			// replaced by Directory alone, dropping any other bits.
			if (entryName.EndsWith("/", StringComparison.Ordinal) && (attributes & FileAttributes.Directory) == 0)
			{
				attributes = FileAttributes.Directory;
			}
			extraField = reader.ReadBytes(extraLength);
			// The next central entry starts after the comment. Its position is saved because the
			// local header is read next.
			long nextEntryPosition = reader.BaseStream.Position + commentLength;
			// Offset 26 of a local header holds its file name length, followed by its extra
			// length.
			reader.BaseStream.Seek(localHeaderOffset + 26u, SeekOrigin.Begin);
			ushort localNameLength = reader.ReadUInt16();
			ushort localExtraLength = reader.ReadUInt16();
			// Data follows the 30-byte fixed local header plus the local name and extra field,
			// whose lengths may differ from the central ones. For example, offset 1000, name 8 and
			// extra 4 give 1042.
			dataOffset = localHeaderOffset + 30u + localNameLength + localExtraLength;
			// Returns to the next central entry so the caller can keep reading the directory.
			reader.BaseStream.Seek(nextEntryPosition, SeekOrigin.Begin);
		}

		/// <summary>
		/// The record of a package's root directory: a directory with no descriptor, which is never
		/// written into the zip.
		/// </summary>
		public ZipEntryRecord(string name)
		{
			entryName = name;
			attributes = FileAttributes.Directory;
			extraField = new byte[0];
		}

		public ZipEntryRecord(string name, SyncItem item, DeploymentPackage package)
		{
			// Directories are only described; nothing is written to the package here. The record
			// gets the current time, no data, and the encoded descriptor as its extra field.
			if (item.Name == "dirPath")
			{
				FileAttributes dirAttributes = item.Attributes["attributes"].GetValue<FileAttributes>();
				byte[] securityBytes = EncodeSecurityDescriptor(item.Attributes["securityDescriptor"].GetValue<string>());
				ushort fatDate, fatTime;
				// DOS date and time are local time. The current time goes to UTC file time, back
				// to local file time, then to DOS form, which keeps two-second steps.
				long fileTime = DateTime.Now.ToFileTimeUtc();
				long localFileTime = 0L;
				Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToLocalFileTime(ref fileTime, out localFileTime);
				Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToDosDateTime(ref localFileTime, out fatDate, out fatTime);
				entryName = name + "/";
				compressionMethod = 0;
				compressedSize = 0u;
				uncompressedSize = 0u;
				attributes = dirAttributes;
				lastModDate = fatDate;
				lastModTime = fatTime;
				crc32 = 0u;
				extraField = securityBytes;
				return;
			}
			if (item.Name == "filePath")
			{
				FileAttributes fileAttributes = item.Attributes["attributes"].GetValue<FileAttributes>();
				DateTime lastWriteTime = item.Attributes["lastWriteTime"].GetValue<DateTime>();
				string securityDescriptor = item.Attributes["securityDescriptor"].GetValue<string>();
				long size = item.Attributes["size"].GetValue<long>();
				// The size is later cast to int, so anything over int.MaxValue is refused before
				// any bytes are written.
				if (size > int.MaxValue)
				{
					throw et.ZipErrors.Create(name, "SourceFileTooLargeForZipFile");
				}
				bool compress = package.IsCompressible(name, (int)size);
				BinaryWriter packageWriter = package.Writer;
				using (Stream source = item.GetStream())
				{
					WriteEntry(name, compress, packageWriter, source, fileAttributes, lastWriteTime, securityDescriptor, size);
				}
				return;
			}
			// Any other item with content is written compressed, with the default descriptor "D:"
			// and size -1. A size of -1 means unknown and sends buffering to a temp file.
			if (item.HasStream)
			{
				BinaryWriter packageWriter = package.Writer;
				using (Stream source = item.GetStream())
				{
					WriteEntry(name, true, packageWriter, source, (FileAttributes)0, DateTime.UtcNow, "D:", -1L);
				}
				return;
			}
			throw et.ZipErrors.Create(name, "InvalidZipEntrySource");
		}

		/// <summary>
		/// The record of a file or folder in a package kept as a folder, read from that file as it
		/// is stored (no descriptor).
		/// </summary>
		public ZipEntryRecord(string name, string path)
		{
			// Directory.Exists decides the kind; anything else is treated as a file.
			FileSystemInfo info = Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
			entryName = name;
			storedPath = path;
			attributes = info.Attributes;
			if (!IsDirectory)
			{
				// Files are read as they are, so both sizes equal the file length.
				// compressionMethod stays 0, which OpenDataStream treats as stored.
				uncompressedSize = compressedSize = (uint)((FileInfo)info).Length;
			}
			long fileTime = info.LastWriteTimeUtc.ToFileTimeUtc();
			long localFileTime;
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToLocalFileTime(ref fileTime, out localFileTime);
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToDosDateTime(ref localFileTime, out lastModDate, out lastModTime);
			extraField = new byte[0];
		}

		public ZipEntryRecord(string name, Stream source, DeploymentPackage package)
		{
			// source is read to its end but not closed here; the caller keeps it.
			BinaryWriter packageWriter = package.Writer;
			WriteEntry(name, true, packageWriter, source, (FileAttributes)0, DateTime.Now, "D:", -1L);
		}

		private static rz.WriteStreamProvider CreateWriteProvider(long size)
		{
			// An unknown size (-1) or more than 256000 bytes buffers to a temp file; smaller
			// entries buffer in memory. For example, 100000 bytes stays in memory while 300000
			// goes to a temp file.
			if (size == -1L || size > 256000L)
			{
				return new TempFileWriter(".zipPackageFile");
			}
			return new InMemoryWriteProvider();
		}

		private void WriteEntry(string name, bool compress, BinaryWriter output, Stream source, FileAttributes entryAttributes, DateTime lastWriteTime, string securityDescriptor, long size)
		{
			// Writes a local header with flags 0, so no data descriptor follows. The CRC and sizes
			// are known only after compressing, so the data goes to a buffer first and the header
			// is finished afterwards.
			output.Write(0x04034B50);
			output.Write((ushort)20);
			output.Write((ushort)0);
			// Method 8 is deflate and 0 is stored, the two methods OpenDataStream can read.
			ushort method = compress ? (ushort)8 : (ushort)0;
			output.Write(method);
			ushort fatDate, fatTime;
			long fileTime = lastWriteTime.ToLocalTime().ToFileTime();
			long localFileTime = 0L;
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToLocalFileTime(ref fileTime, out localFileTime);
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.FileTimeToDosDateTime(ref localFileTime, out fatDate, out fatTime);
			output.Write(fatTime);
			output.Write(fatDate);
			uint bytesRead = 0u;
			uint bytesStored = 0u;
			rz.WriteStreamProvider provider = CreateWriteProvider(size);
			try
			{
				using (Stream buffer = provider.GetWriteStream())
				{
					Stream target = null;
					if (compress)
					{
						// leaveOpen is true so that closing the deflate stream keeps the buffer
						// open for measuring and copying.
						target = new DeflateStream(buffer, CompressionMode.Compress, true);
					}
					else
					{
						target = buffer;
					}
					Crc32Calculator crc = new Crc32Calculator();
					int count = 0;
					byte[] chunk = new byte[65536];
					// The loop ends after a read of 0 bytes, whose CRC update and write add
					// nothing. bytesRead sums the uncompressed length.
					do
					{
						count = source.Read(chunk, 0, chunk.Length);
						bytesRead += (uint)count;
						crc.Update(chunk, count);
						target.Write(chunk, 0, count);
					} while (count != 0);
					if (compress)
					{
						// Closing the deflate stream flushes its last block. Before that, the
						// buffer's length and contents would be incomplete.
						target.Close();
					}
					bytesStored = (uint)buffer.Length;
					uint crcValue = crc.Value;
					output.Write(crcValue);
					output.Write(bytesStored);
					output.Write(bytesRead);
					byte[] nameBytes = Encoding.UTF8.GetBytes(name);
					byte[] securityBytes = EncodeSecurityDescriptor(securityDescriptor);
					output.Write((ushort)nameBytes.Length);
					output.Write((ushort)securityBytes.Length);
					output.Write(nameBytes, 0, nameBytes.Length);
					output.Write(securityBytes, 0, securityBytes.Length);
					// The position after the extra field is where the stored data begins.
					// OpenRawStream reads from it when writer is set.
					uint dataPosition = (uint)output.BaseStream.Position;
					buffer.Seek(0L, SeekOrigin.Begin);
					do
					{
						count = buffer.Read(chunk, 0, chunk.Length);
						output.Write(chunk, 0, count);
					} while (count != 0);
					output.Flush();
					entryName = name;
					compressionMethod = method;
					compressedSize = bytesStored;
					uncompressedSize = bytesRead;
					attributes = entryAttributes;
					lastModDate = fatDate;
					lastModTime = fatTime;
					crc32 = crcValue;
					dataOffset = dataPosition;
					extraField = securityBytes;
					writer = output;
				}
			}
			finally
			{
				// The buffer provider is disposed whether or not writing succeeded.
				if (provider != null)
				{
					provider.Dispose();
				}
			}
		}

		public string EntryName
		{
			get { return entryName; }
		}

		public uint CompressedSize
		{
			get { return compressedSize; }
		}

		public uint UncompressedSize
		{
			get { return uncompressedSize; }
		}

		public FileAttributes Attributes
		{
			get { return attributes; }
		}

		public bool IsDirectory
		{
			get { return (attributes & FileAttributes.Directory) == FileAttributes.Directory; }
		}

		public string EntryType
		{
			get
			{
				if (IsDirectory)
				{
					return "dirPath";
				}
				return "filePath";
			}
		}

		public ushort DosDate
		{
			get { return lastModTime; }
		}

		public uint Crc32
		{
			get { return crc32; }
		}

		public ushort DosTime
		{
			get { return lastModDate; }
		}

		public DateTime GetLastWriteTime()
		{
			long localFileTime;
			// Reverses the write path: DOS date and time become local file time, then UTC.
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.DosDateTimeToFileTime(lastModDate, lastModTime, out localFileTime);
			long utcFileTime;
			Microsoft.Web.Deployment.ZipEntry.NativeMethods.LocalFileTimeToFileTime(ref localFileTime, out utcFileTime);
			return DateTime.FromFileTimeUtc(utcFileTime);
		}

		public string ReadSecurityDescriptor()
		{
			// Only the first block of the extra field is checked. An empty field or a different
			// tag gives the default "D:".
			if (extraField.Length != 0)
			{
				using (MemoryStream stream = new MemoryStream(extraField))
				{
					using (BinaryReader extraReader = new BinaryReader(stream))
					{
						if (extraReader.ReadUInt16() == SecurityDescriptorTag)
						{
							ushort length = extraReader.ReadUInt16();
							byte[] bytes = extraReader.ReadBytes(length);
							return Encoding.UTF8.GetString(bytes);
						}
					}
				}
			}
			return "D:";
		}

		public static byte[] EncodeSecurityDescriptor(string securityDescriptor)
		{
			// An empty descriptor gives no bytes, which ReadSecurityDescriptor turns back into
			// "D:".
			if (p.ProviderEntry.IsEmptyValue(securityDescriptor))
			{
				return new byte[0];
			}
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter extraWriter = new BinaryWriter(stream))
				{
					// Writes the tag, then the UTF-8 byte count as 16 bits, then the bytes, in the
					// order ReadSecurityDescriptor reads them.
					extraWriter.Write(SecurityDescriptorTag);
					byte[] bytes = Encoding.UTF8.GetBytes(securityDescriptor);
					extraWriter.Write((ushort)bytes.Length);
					extraWriter.Write(bytes, 0, bytes.Length);
					extraWriter.Flush();
					return stream.ToArray();
				}
			}
		}

		public uint Checksum
		{
			get { return checksum; }
			set { checksum = value; }
		}

		/// <summary>
		/// Reads the stored file in a package kept as a folder, from the writer's stream when this
		/// entry was written in this session, or from the reader's stream otherwise. Directories
		/// return null.
		/// </summary>
		public Stream OpenRawStream()
		{
			if (!IsDirectory)
			{
				// A disk path takes precedence over both streams, so records from a folder package
				// never touch reader or writer.
				if (storedPath != null)
				{
					return File.OpenRead(storedPath);
				}
				if (writer != null)
				{
					return new SubStream(dataOffset, compressedSize, writer.BaseStream);
				}
				return new SubStream(dataOffset, compressedSize, reader.BaseStream);
			}
			return null;
		}

		public Stream OpenDataStream()
		{
			Stream raw = OpenRawStream();
			if (raw == null)
			{
				return null;
			}
			if (compressionMethod == 8)
			{
				// Disposing the returned deflate stream also disposes the raw stream beneath it.
				return new DeflateStream(raw, CompressionMode.Decompress);
			}
			if (compressionMethod == 0)
			{
				return raw;
			}
			throw new Microsoft.Web.Deployment.DeploymentException(StringResources.UnsupportedCompressionMethod, new object[] { entryName, compressionMethod });
		}

		/// <summary>
		/// The file of a package kept as a folder that the record reads; null in a zip.
		/// </summary>
		public string StoredPath
		{
			get { return storedPath; }
		}

		public ushort CompressionMethod
		{
			get { return compressionMethod; }
		}

		public byte[] ExtraFieldBytes
		{
			get { return extraField; }
		}
	}
}
