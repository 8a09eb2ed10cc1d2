/*
 * Imports a COM property bag with a count and an indexer. The indexer's object key is marshalled
 * as a VARIANT, and IndexerName exposes the indexer as Item.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Interop.PropertyBag
{
    [ComImport]
    [Guid("0191775E-BCFF-445A-B4F4-3BDDA54E2816")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IPropertyBag
    {
        uint Count { get; }

        [IndexerName("Item")]
        ComMetadata.IComMetadata this[[In] object key] { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
