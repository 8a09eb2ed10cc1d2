/*
 * Holds one change-journal record: the file and parent reference numbers, the change kind, the
 * attributes and the path. It is built either from explicit values or from a native journal entry,
 * whose reason flags are reduced to a single LogLevel. Path and ChangeType can be reassigned after
 * construction; the other values are fixed.
 */
using System.IO;
using Levels;

using NativeMethods = Microsoft.Web.Deployment.NativeMethods;
using ChangedObject = Microsoft.Web.Deployment.ChangedObject;

namespace Deployment.Journaling
{
    internal class JournalEntry
    {
        private string _path = null;
        private LogLevel _change;
        private long _file_reference_number = 0;
        private long _parent_file_reference_number = 0;
        private FileAttributes _attributes = 0;

        #region Constructors

        internal JournalEntry( long FileReferenceNumber, 
                                long ParentFileReferenceNumber, 
                                LogLevel Change, 
                                FileAttributes Attributes,
                                string Path )
        {
            _file_reference_number = FileReferenceNumber;
            _parent_file_reference_number = ParentFileReferenceNumber;
            _change = Change;
            _attributes = Attributes;
            _path = Path;
        }

        internal JournalEntry( NativeMethods.JOURNAL_ENTRY journal_entry, string Path )
        {
            // Native fields are cast straight to long and FileAttributes without any validation.
            _file_reference_number = (long)journal_entry.FileReferenceNumber;
            _parent_file_reference_number = (long)journal_entry.ParentFileReferenceNumber;
            // The reason flags collapse to one LogLevel, so when several reason bits are set, only
            // the first matching mapping is kept.
            _change = MapChangeReason((NativeMethods.ChangeReason)journal_entry.Reason);
            _attributes = (FileAttributes)journal_entry.FileAttributes;
            _path = Path;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the object is a directory or a file.
        /// </summary>
        internal bool IsDirectory
        {
            get
            {
                // True only when the Directory bit is set; other bits do not affect it. For
                // example, Directory|Hidden gives true.
                return ( _attributes & FileAttributes.Directory ) == FileAttributes.Directory;
            }
        }
        
        /// <summary>
        /// This is the path of the object that changed.
        /// </summary>
        internal string Path
        {
            get
            { 
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        internal LogLevel ChangeType
        {
            get
            {
                return _change;
            }
            set
            {
                _change = value;
            }
        }

        internal long FileReferenceNumber
        {
            get
            {
                return _file_reference_number;
            }
        }

        internal long ParentFileReferenceNumber
        {
            get
            {
                return _parent_file_reference_number;
            }
        }

        internal FileAttributes Attributes
        {
            get
            {
                return _attributes;
            }
        }


        #endregion

        #region Methods

        internal static LogLevel MapChangeReason(NativeMethods.ChangeReason reason)
        {
            // Table order decides the result because the first match wins. For example,
            // FILE_CREATE|DATA_EXTEND gives Created, and DATA_EXTEND|FILE_DELETE gives DataChanged
            // because the data group is checked before delete.
            ChangedObject.Mapping[] mappings = new ChangedObject.Mapping[] {
                                   new ChangedObject.Mapping(NativeMethods.ChangeReason.USN_REASON_FILE_CREATE, LogLevel.Created),

                                   new ChangedObject.Mapping(
                                        NativeMethods.ChangeReason.USN_REASON_DATA_OVERWRITE |
                                        NativeMethods.ChangeReason.USN_REASON_DATA_EXTEND |
                                        NativeMethods.ChangeReason.USN_REASON_DATA_TRUNCATION |
                                        NativeMethods.ChangeReason.USN_REASON_EA_CHANGE |
                                        NativeMethods.ChangeReason.USN_REASON_SECURITY_CHANGE,
                                        LogLevel.DataChanged),

                                   new ChangedObject.Mapping(NativeMethods.ChangeReason.USN_REASON_RENAME_OLD_NAME, LogLevel.RenamedFrom),

                                   new ChangedObject.Mapping(NativeMethods.ChangeReason.USN_REASON_RENAME_NEW_NAME, LogLevel.RenamedTo),

                                   new ChangedObject.Mapping(NativeMethods.ChangeReason.USN_REASON_FILE_DELETE, LogLevel.Deleted)
                               };
             
            foreach( ChangedObject.Mapping mapping in mappings )
            {
                // A mapping matches when any of its mask bits overlaps the reason.
                if ((reason & mapping._reason) != 0 )
                    return mapping._type;
            }   
            // A zero reason, or one with no bit in the table, yields NotSpecified.
            return LogLevel.NotSpecified;
        }

        #endregion
    }
}
