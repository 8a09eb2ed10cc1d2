/*
 * Wraps a file-system path and reads its attributes, last write time and size in one of two ways
 * chosen by RuntimeContext.IsRuntime. When it is false, data comes from GetFileAttributesExW on
 * the normalized long-path form and is cached in _fileData until RefreshAttributes or the
 * Attributes setter replaces or clears it. When it is true, each read goes to System.IO with the
 * path as given. Subclasses supply Label.
 */
using System;
using System.IO;
using jc;
using lk;
using Microsoft.Web.Deployment;
using PathUtilities;

namespace FileSystem2 {
    using NativeMethods = Microsoft.Web.Deployment.NativeMethods;
    abstract class FileEntry {
        private string _path;
        private string _fullname;
        /// <summary>
        /// Null until first fetched or passed to the constructor; used only when IsRuntime is
        /// false.
        /// </summary>
        private NativeMethods.WIN32_FILE_ATTRIBUTE_DATA? _fileData;

        protected FileEntry(string path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }

            _path = path;
            _fullname = PathHelper.NormalizeLongPath(path);
        }

        /// <summary>
        /// Takes attribute data already at hand, so the first property read needs no lookup.
        /// </summary>
        protected FileEntry(string path, NativeMethods.WIN32_FILE_ATTRIBUTE_DATA fileData) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }

            _path = path;
            _fullname = PathHelper.NormalizeLongPath(path);
            _fileData = fileData;
        }

        public string FilePath {
            get { return _path; }
        }

        public FileAttributes Attributes {
            get { 
                if(!RuntimeContext.IsRuntime) {
                    if(!_fileData.HasValue) {
                        RefreshAttributes();
                    }

                    return _fileData.Value.dwFileAttributes;
                }
                else {
                    return File.GetAttributes(_path);
                }
            }
            set {
                if (!RuntimeContext.IsRuntime) {
                    // The cache is cleared before the write, so the next read fetches fresh data
                    // even if the write fails.
                    _fileData = null;
                    if(!NativeFileApi.SetFileAttributesW(_fullname, (uint)value)) {
                        NativeFileApi.ThrowOnFailure(_fullname);
                    }
                }
                else {
                    File.SetAttributes(_path, value);
                }
            }
        }

        public string DisplayPath {
            get {
                return _path;
            }
        }

        public DateTime LastWriteTime {
            get {
                if(!RuntimeContext.IsRuntime) {
                    if(!_fileData.HasValue) {
                        RefreshAttributes();
                    }

                    return NativeFileApi.ConvertFileTimeToDateTime(_fileData.Value.ftLastWriteTime);
                }
                else {
                    // This branch returns UTC time.
                    return File.GetLastWriteTimeUtc(_path);
                }
            }
        }

        /// <summary>
        /// Does nothing in runtime mode, where reads are never cached. Otherwise the cache is
        /// cleared first, so a failed lookup leaves no stale data and the next read tries again.
        /// </summary>
        public void RefreshAttributes() {
            if(!RuntimeContext.IsRuntime) {
                _fileData = null;
                NativeMethods.WIN32_FILE_ATTRIBUTE_DATA fileData;
                bool result = NativeFileApi.GetFileAttributesExW(_fullname, NativeMethods.GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out fileData);
                if (!result) {
                      NativeFileApi.ThrowOnFailure(_fullname);
                }

                _fileData = fileData;
            }
        }

        protected string NormalizedPath {
            get {
                return _fullname;
            }
        }

        protected long Size {
            get {
                if(!RuntimeContext.IsRuntime) {
                    if(!_fileData.HasValue) {
                        RefreshAttributes();
                    }

                    // Joins the two 32-bit halves: high 1 and low 5 give 4294967296 + 5 =
                    // 4294967301.
                    return ((long)_fileData.Value.nFileSizeHigh) << 32 | _fileData.Value.nFileSizeLow;
                }
                else {
                    return new FileInfo(_path).Length;
                }
            }
        }

        /// <summary>
        /// In cached mode, true for anything without the directory flag; in runtime mode
        /// File.Exists is false for directories and for missing paths.
        /// </summary>
        protected bool IsFile() {
            if(!RuntimeContext.IsRuntime) {
                if(!_fileData.HasValue) {
                    RefreshAttributes();
                }
                return (_fileData.Value.dwFileAttributes & FileAttributes.Directory) == 0;
            }
            else {
                return File.Exists(_path);
            }
        }

        public abstract string Label {
            get;
        }
    }
}
