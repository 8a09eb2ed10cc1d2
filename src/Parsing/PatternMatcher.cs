/*
 * Finds a fixed, case-insensitive text in a stream fed one character at a time through Consume.
 * The constructor turns \\ into \ and the two characters \n into a line break, and keeps lower-
 * and upper-case copies for comparison. Once a match has begun, spaces and tabs are skipped, and a
 * carriage return may count as the line break the text starts with. A true result reports in
 * stringOffset how many input characters the match spanned. LineNumber counts line breaks from 1
 * and is never reset.
 */
using System;

namespace Parsing
{
    internal class PatternMatcher
    {
        private const string _lineBreakEscape = @"\n";
        /// <summary>
        /// _align counts input characters in the current match; _potentialIndex counts characters
        /// after a carriage return that may count as a line break.
        /// </summary>
        private int _align;
        private int _lexemeIndex;
        private string _lexeme;
        private string _lexemeLower;
        private int _lineNumber;
        private int _potentialIndex;

        public PatternMatcher(string lexeme)
        {
            string tmp = lexeme.Replace(@"\\", @"\");
            tmp = tmp.Replace(_lineBreakEscape, "\n");
            _lexemeLower = tmp.ToLowerInvariant();
            _lexeme = tmp.ToUpperInvariant();
            _lineNumber = 1;
        }

        public int LineNumber
        {
            get { return _lineNumber; }
        }

        /// <summary>
        /// Example: text \nfoo and input \r\nfoo. The \r sets _potentialIndex to 1, the \n adds it
        /// to _align and matches the first character for 2, and f, o, o reach 5, so the last o
        /// returns true with offset 5.
        /// </summary>
        public bool Consume(char current, out int stringOffset)
        {
            stringOffset = 0;
            bool success = false;
            if (current == '\n')
            {
                _lineNumber++;
                _align += _potentialIndex;
                _potentialIndex = 0;
            }
            else if (_potentialIndex > 0)
            {
                if (IsWhiteSpace(current) || current == '\r')
                {
                    _potentialIndex++;
                }
                else
                {
                    // A carriage return followed by another character counts as the line break
                    // itself: the text advances one place and the new character is then compared
                    // normally.
                    _lexemeIndex++;
                    _align += _potentialIndex;
                    _potentialIndex = 0;
                    if (_lexemeIndex == _lexemeLower.Length)
                    {
                        stringOffset = _align;
                        Reset();
                        return true;
                    }
                }
            }

            if (_potentialIndex == 0)
            {
                if (current == '\r')
                {
                    if ((_lexemeIndex == 0) && Equals('\n', 0))
                    {
                        _potentialIndex = 1;
                    }
                    else
                    {
                        _align++;
                    }
                }
                else if ((_lexemeIndex > 0) && IsWhiteSpace(current))
                {
                    _align++;
                }
                else
                {
                    // On a mismatch, the current character is retried as the start of a new match;
                    // earlier characters are not reconsidered. Example: text ab, input aab: the
                    // second a fails against b, resets and matches as a new start, then b
                    // completes with offset 2.
                    while (true)
                    {
                        if (Equals(current, _lexemeIndex))
                        {
                            _align++;
                            _lexemeIndex++;
                            if (_lexemeIndex == _lexemeLower.Length)
                            {
                                // we are done!
                                stringOffset = _align;
                                Reset();
                                success = true;
                            }
                            return success;
                        }

                        // reset only if we were progressing it already;
                        if (_lexemeIndex == 0)
                        {
                            break;
                        }

                        Reset();
                    }

                    Reset();
                }
            }

            return success;
        }

        private bool Equals(char current, int index)
        {
            if ((current == _lexemeLower[index]) || (current == _lexeme[index]))
            {
                return true;
            }

            return false;
        }

        private void Reset()
        {
            _lexemeIndex = 0;
            _align = 0;
            _potentialIndex = 0;
        }

        private bool IsWhiteSpace(char current)
        {
            if ((current == ' ') || (current == '\t'))
            {
                return true;
            }

            return false;
        }
    }
}
