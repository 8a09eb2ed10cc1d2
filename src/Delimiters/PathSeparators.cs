/*
 * Gathers separator characters, path punctuation and a few numeric constants in one static class.
 * Each character appears as a char constant, often as a one-character string constant, and as a
 * char array for Split and IndexOfAny style calls. The arrays are created once in static fields
 * and handed out by reference through read-only properties.
 */
namespace Delimiters
{
    static class PathSeparators
    {
        internal const int ErrorCodeOne = unchecked((int)0xA0000003);
        internal const int ErrorCodeTwo = unchecked((int)0xA000000C);
        internal const int DirectoryAttribute = 0x4000;
        internal const uint FlagMask = 0x00200000;
        internal const uint ValueNine = 9;
        internal const uint ZeroUnsignedA = 0;
        internal const uint ZeroUnsignedB = 0;
        internal const int DefaultSize = 42;
        internal const string TempFileSuffix = ".DORVODEXTMP";
        internal const string ColonSeparator = ":";
        internal const char ColonChar = ':';
        internal const char CommaChar = ',';
        internal const char DotChar = '.';
        internal const char NullChar = '\0';
        internal const char EqualsChar = '=';
        internal const char SemicolonChar = ';';
        internal const string ForwardSlash = "/";
        internal const char ForwardSlashChar = '/';
        internal const string BackSlash = "\\";
        internal const char BackSlashChar = '\\';
        /// <summary>
        /// Two backslash characters; the C# escapes make the literal look like four.
        /// </summary>
        internal const string DoubleBackSlash = "\\\\";
        internal const string Asterisk = "*";
        internal const char AsteriskChar = '*';
        internal const string Dollar = "$";
        internal const char DollarChar = '$';
        internal const string Underscore = "_";
        internal const char UnderscoreChar = '_';
        internal const string OpenBrace = "{";
        internal const string CloseBrace = "}";
        internal const char OpenBraceChar = '{';
        internal const char CloseBraceChar = '}';

        /// <summary>
        /// Each property returns the same shared static array, so writing into one changes it for
        /// every other caller.
        /// </summary>
        internal static char[] ColonChars { get { return colonCharArray; } }
        internal static char[] CommaChars { get { return commaCharArray; } }
        internal static char[] DotChars { get { return dotCharArray; } }
        /// <summary>
        /// This array has one element, the null character, because new char[1] is zero-filled.
        /// </summary>
        internal static char[] EmptyChars { get { return emptyCharArray; } }
        internal static char[] SemicolonChars { get { return semicolonCharArray; } }
        internal static char[] ForwardSlashChars { get { return forwardSlashCharArray; } }
        internal static char[] BackSlashChars { get { return backSlashCharArray; } }
        /// <summary>
        /// Holds both separators, for splitting paths that mix forward and back slashes.
        /// </summary>
        internal static char[] SlashChars { get { return slashCharArray; } }
        internal static char[] AsteriskChars { get { return asteriskCharArray; } }
        internal static char[] DollarChars { get { return dollarCharArray; } }
        internal static char[] BraceChars { get { return braceCharArray; } }
        /// <summary>
        /// String counterparts of BraceChars, for the Split and Replace overloads that take
        /// strings.
        /// </summary>
        internal static string[] BraceStrings { get { return braceStringArray; } }

        static char[] colonCharArray = new char[] { ':' };
        static char[] commaCharArray = new char[] { ',' };
        static char[] dotCharArray = new char[] { '.' };
        static char[] emptyCharArray = new char[1];
        static char[] semicolonCharArray = new char[] { ';' };
        static char[] forwardSlashCharArray = new char[] { '/' };
        static char[] backSlashCharArray = new char[] { '\\' };
        static char[] slashCharArray = new char[] { '/', '\\' };
        static char[] asteriskCharArray = new char[] { '*' };
        static char[] dollarCharArray = new char[] { '$' };
        /// <summary>
        /// Unlike the other arrays this field is internal and used directly, with no property in
        /// front of it.
        /// </summary>
        internal static char[] underscoreChars = new char[] { '_' };
        static char[] braceCharArray = new char[] { '{', '}' };
        static string[] braceStringArray = new string[] { "{", "}" };
    }
}
