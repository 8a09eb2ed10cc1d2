/*
 * An interface with read-only source and display paths and a settable target path.
 */
using System.Runtime;
using System.Management;

namespace Model.PathInfo
{
    interface IVirtualDirectory
    {
        string SourcePath { get; }
        string TargetPath { get; set; }
        string DisplayPath { get; }
    }
}
