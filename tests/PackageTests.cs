/*
 * Builds package streams by hand in memory with a BinaryWriter and hands them to
 * PackageStreamReader, checking what it accepts and what it refuses. NewPackage writes the two
 * leading entries, tag 4 with a systemInfo document and tag 10 with a parameters document, so each
 * test adds only the entries it is about. One test lays out a single object and reads it back as a
 * PackageEntry wrapped in a SyncItem. The others feed a stream lacking the leading system info, or
 * a payload naming an object nothing waits for, and expect a DeploymentException.
 */
using System;
using System.IO;
using System.Text;
using Attributes;
using Deployment.Options;
using Deployment.Session;
using fy;
using PackageReaders;
using Packages2;
using Streams;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Package streams as the package writer lays them out (tagged entries: system info,
    /// parameters, object headers, end of children, payload chunks), read back by the package
    /// reader into package entries.
    /// </summary>
    public class PackageTests
    {
        private static DeploymentContext NewContext()
        {
            return new DeploymentContext(new DeploymentOptions(), null);
        }

        private static BinaryWriter NewPackage(MemoryStream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((short)4);
            StreamHelper.WriteString(writer, "<systemInfo />");
            writer.Write((short)10);
            StreamHelper.WriteString(writer, "<parameters />");
            return writer;
        }

        /// <summary>
        /// Writes one attribute in the order the reader takes it: name, serialized value bytes,
        /// value type name, then the kind as a uint.
        /// </summary>
        private static void WriteAttribute(BinaryWriter writer, string name, Values.ValueBase value, pe.AttributeKind kind)
        {
            StreamHelper.WriteString(writer, name);
            StreamHelper.WriteByteArray(writer, value.SerializedValue);
            StreamHelper.WriteString(writer, value.TypeName);
            writer.Write((uint)kind);
        }

        [Fact]
        public void EntryRoundTripsWithItsContent()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = NewPackage(stream);
            // Object 0 (no parent) of kind "note", keyed, with a size and 5 bytes of content.
            writer.Write((short)2);
            writer.Write(0);
            writer.Write(-1);
            // With HasKeyAttribute set, the test expects item.KeyAttribute to give a.txt, the
            // value of the path attribute.
            writer.Write((ushort)(ResourceFlags.Read | ResourceFlags.HasKeyAttribute));
            StreamHelper.WriteString(writer, "note");
            writer.Write(5L);
            WriteAttribute(writer, "path", new StringBlobs.StringBlob("a.txt"), pe.AttributeKind.Normal);
            WriteAttribute(writer, "size", new Int64Values.Int64Value(5L), pe.AttributeKind.Normal);
            // An empty name ends the attribute list.
            StreamHelper.WriteString(writer, string.Empty);
            writer.Write((short)3);
            writer.Write(0);
            writer.Write((short)1);
            writer.Write((short)5);
            writer.Write(0);
            // Payload chunks tagged 6 carry a length followed by that many bytes. The zero-length
            // chunk after hello ends the content, so the entry's stream reads exactly hello.
            writer.Write((short)6);
            writer.Write(5);
            writer.Write(Encoding.UTF8.GetBytes("hello"));
            writer.Write((short)6);
            writer.Write(0);
            stream.Position = 0;

            using (PackageStreamReader reader = new PackageStreamReader(stream, NewContext()))
            {
                PackageEntry entry = reader.CreateObjectEntry();
                SyncItem item = SyncItem.Create(entry, (SyncItem)null);

                Assert.Equal(0, entry.SourceId);
                Assert.Equal("note", item.Name);
                Assert.Equal("a.txt", item.KeyAttribute.GetValue<string>());
                Assert.Equal(5L, item.Attributes["size"].GetValue<long>());
                Assert.Equal(5L, entry.Size);
                // Nothing follows object 0 in the stream, so reading on for it gives null.
                Assert.Null(reader.ReadObjectUntil(0, false));
                using (StreamReader content = new StreamReader(entry.GetStream()))
                {
                    Assert.Equal("hello", content.ReadToEnd());
                }
            }
        }

        [Fact]
        public void PackageNotStartingWithSystemInfoIsRefused()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The stream opens with the parameters tag instead of system info, and the constructor
            // itself is expected to throw.
            writer.Write((short)10);
            StreamHelper.WriteString(writer, "<parameters />");
            stream.Position = 0;

            Assert.Throws<Microsoft.Web.Deployment.DeploymentException>(() => new PackageStreamReader(stream, NewContext()));
        }

        [Fact]
        public void PayloadOfNoWaitingEntryIsRefused()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = NewPackage(stream);
            // A payload for object 7, which no header has announced.
            writer.Write((short)5);
            writer.Write(7);
            stream.Position = 0;

            using (PackageStreamReader reader = new PackageStreamReader(stream, NewContext()))
            {
                Assert.Throws<Microsoft.Web.Deployment.DeploymentException>(() => reader.ProcessEntries(7, false));
            }
        }
    }
}
