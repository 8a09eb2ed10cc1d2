/*
 * Reads a Windows INI file through the GetPrivateProfile native calls and exposes its section
 * names and the key/value pairs of each section. The constructor resolves the file against the
 * current directory and sizes the native buffers from the file length. SectionNames and GetSection
 * build their results on first use and serve later calls from caches keyed by upper-cased section
 * names. RemoveComment strips text after a semicolon from keys and values; whether a slash before
 * the semicolon protects it depends on the flag given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Delimiters;

namespace Deployment.IniFiles
{
    partial class IniFileReader
    {
        #region Member

        /// <summary>
        /// Native buffer length in characters, set to twice the file's byte length and used for
        /// every native read.
        /// </summary>
        uint _bufferSize;
        string _fileName = null;
        bool _commentStartsLine = false;
        List<string> _sectionList = null;
        Dictionary<string, Dictionary<string, string>> _sectionToDictionary = null;

        #endregion

        #region Constructor
        /// <summary>
        /// A null name, or a file that does not exist after resolution, throws
        /// InvalidDataException. A relative name is combined with Environment.CurrentDirectory, so
        /// the result depends on the working directory at construction time.
        /// </summary>
        internal IniFileReader(string fileName, bool commentStartsLine)
        {
            if (fileName == null)
            {
                throw new InvalidDataException();
            }

            _fileName = fileName;
            _commentStartsLine = commentStartsLine;

            uint fileSize;

            if (!Path.IsPathRooted(fileName))
            {
                string appPath = Environment.CurrentDirectory;
                _fileName = Path.Combine(appPath, fileName);
            }

            if (!File.Exists(_fileName))
            {
                throw new InvalidDataException();
            }

            fileSize = (uint)(new FileInfo(_fileName)).Length;

            // Set buffer size to double length of file
            _bufferSize = fileSize * 2;
        }
        #endregion

        #region Public Section

        internal List<string> SectionNames
        {
            get
            {
                if (_sectionList == null)
                {
                    _sectionList = new List<string>();

                    IntPtr section = Marshal.AllocCoTaskMem((int)_bufferSize);

                    //Retrieves all the section names of an initialization file. 
                    uint getSectionResult = NativeMethods.GetPrivateProfileSectionNames(section, _bufferSize, _fileName);

                    // If the function succeeds, the return value is the number of characters 
                    //copied to the buffer, not including the terminating null character.
                    if (getSectionResult == 0 || getSectionResult == _bufferSize - 2)
                    {
                        Marshal.FreeCoTaskMem(section);
                        return _sectionList;
                    }

                    string getResult = Marshal.PtrToStringAuto(section, (int)getSectionResult - 1);
            
                    Marshal.FreeCoTaskMem(section);

                    // The returned names are split on PathSeparators.EmptyChars with empty pieces
                    // dropped, and each is upper-cased to match the keys GetSection uses.
                    string[] sections = getResult.Split(PathSeparators.EmptyChars, StringSplitOptions.RemoveEmptyEntries);

                    for(int i = 0; i < sections.Length; i++)
                    {
                        string section_str = sections[i];
                        _sectionList.Add(section_str.ToUpperInvariant());
                    }
                }

                return _sectionList;
            }
        }

        /// <summary>
        /// Results are cached per upper-cased section name, so a later call with a different
        /// commentStartsLine gets the dictionary built the first time. A missing section gives an
        /// empty dictionary. A key that appears twice in a section, after upper-casing, makes
        /// Dictionary.Add throw.
        /// </summary>
        internal Dictionary<string, string> GetSection(string section, bool commentStartsLine)
        {
            if (_sectionToDictionary == null)
            {
                _sectionToDictionary = new Dictionary<string, Dictionary<string, string>>();
            }

            Dictionary<string, string> result = null;

            section = section.ToUpperInvariant();

            if (!_sectionToDictionary.ContainsKey(section))
            {
                result = new Dictionary<string, string>();


                IntPtr buffer = Marshal.AllocCoTaskMem((int)_bufferSize);

                uint getSectionResult = NativeMethods.GetPrivateProfileSection(section, buffer, _bufferSize, _fileName);

                string getResult = string.Empty;

                if (getSectionResult != 0)
                {
                    getResult = Marshal.PtrToStringAuto(buffer, (int)getSectionResult - 1);
                }

                Marshal.FreeCoTaskMem(buffer);

                string[] entries = getResult.Split(PathSeparators.EmptyChars, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < entries.Length; i++)
                {
                    string entry = entries[i];
                    int equalIndex = entry.IndexOf('=');
                    string key = string.Empty;
                    
                    if (equalIndex == -1)
                    {
                        key = entry;
                    }
                    else
                    {
                        key = entry.Substring(0, equalIndex).Trim();
                    }

                    // Each value is re-read through GetPrivateProfileString with a buffer as long
                    // as the whole entry, since the value is no longer than the line it came from.
                    // The key is the text before the first equals sign, trimmed, or the whole
                    // entry when there is none.
                    StringBuilder tmp = new StringBuilder(entry.Length);

                    uint size = NativeMethods.GetPrivateProfileString(section, key, string.Empty, tmp, (uint)tmp.Capacity, _fileName);

                    string value = tmp.ToString();
                    key = RemoveComment(key);

                    // If value is not empty, remove comments.
                    if (size != 0)
                    {
                        value = RemoveComment(value);
                    }

                    // Keys are upper-cased only when commentStartsLine is false, the value is
                    // non-empty and the key does not start with max-. Example: the entry Port=80 ;
                    // web gives key PORT and value 80.
                    if (!commentStartsLine && value.Length > 0 && !key.StartsWith("max-", StringComparison.OrdinalIgnoreCase))
                    {
                        key = key.ToUpperInvariant();
                    }

                    result.Add(key, value);
                }

                _sectionToDictionary.Add(section, result);
            }
            else
            {
                result = _sectionToDictionary[section];
            }
            return result;
        }

        #endregion

        #region Private Section

        /// <summary>
        /// Cuts the text at the first semicolon and trims it. When the constructor's
        /// commentStartsLine flag is set, a semicolon that directly follows a slash and is not at
        /// either end is kept, and the search moves on. Example: a/;b;c becomes a/;b.
        /// </summary>
        private string RemoveComment(string key)
        {
            const int startIndex = 0;
            int length = key.Length;
            int commentIndex = key.IndexOf(';', startIndex);

            while (commentIndex != -1)
            {
                if (_commentStartsLine && commentIndex > 0 && commentIndex < length - 1 && key[commentIndex - 1] == '/')
                {
                    commentIndex = key.IndexOf(';', commentIndex + 1);
                }
                else
                {
                    key = key.Substring(0, commentIndex);
                    break;
                }
            }

            return key.Trim();
        }


        #endregion
    }
}
