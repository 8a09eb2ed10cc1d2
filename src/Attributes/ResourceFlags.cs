using System;

namespace Attributes
{
    /// <summary>
    /// Flags; bits 0x0001, 0x0004 and 0x0010 are not defined.
    /// </summary>
    [Flags]
    enum ResourceFlags
    {
        None = 0x0000,
        Bit1 = 0x0002,
        Bit3 = 0x0008,
        Bit5 = 0x0020,
        Bit6 = 0x0040,
        Bit7 = 0x0080,
        Bit8 = 0x0100,
        Bit9 = 0x0200,
        Bit10 = 0x0400,
        Bit11 = 0x0800,
        Bit12 = 0x1000,
        Bit13 = 0x2000,
        Bit14 = 0x4000,

        // The meanings of the defined bits, as a package stream's object header carries them
        // (Packages2.PackageEntry reads them). The optional fields after an object's kind follow
        // the bit order: secondary name, provider type, exception, settings, extra id.

        /// <summary>The object has content (a payload follows, unless StreamConsumed).</summary>
        Read = Bit1,
        Write = Bit3,
        Delete = Bit5,
        Required = Bit6,
        /// <summary>No payload follows, or the content was already taken.</summary>
        StreamConsumed = Bit7,
        NoKeyAttribute = Bit8,
        /// <summary>The first attribute of the header is the key attribute.</summary>
        HasKeyAttribute = Bit9,
        HasSecondaryName = Bit10,
        /// <summary>The type name of the object's resolver follows.</summary>
        HasProviderType = Bit11,
        HasException = Bit12,
        /// <summary>The serialized provider settings follow.</summary>
        HasSettings = Bit13,
        HasExtraId = Bit14,

        // The package stream writer (Sync2.DeploymentStreamWriter) names three of the bits by what
        // it puts there: the object's children were left out, and its entry is read-only or
        // hidden. It writes the other bits under the names above.

        ChildrenSkipped = Bit3,
        ReadOnly = Bit5,
        Hidden = Bit6,
    }
}
