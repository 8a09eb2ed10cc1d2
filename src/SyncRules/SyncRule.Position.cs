using System.IO;

namespace SyncRules
{
    /// <summary>
    /// The positional half of a parameter entry: the TextFilePosition kind, whose match is
    /// "line;column;size".
    /// </summary>
    public partial class SyncRule
    {
        /// <summary>
        /// Copies source to destination, replacing the size characters that start at the given
        /// line and column (both counted from 1) with value. Line endings are copied as they are.
        /// A column past the end of its line, or a line past the end of the text, replaces
        /// nothing.
        /// </summary>
        private void ReplaceAtPosition(StreamReader source, StreamWriter destination, int line, int column, string value, int size)
        {
            int current = 1;
            while (current < line && !source.EndOfStream)
            {
                destination.Write(ReadLineBySize(source));
                current++;
            }

            int skipped = 0;
            while (skipped < column - 1 && source.Peek() != -1 && source.Peek() != '\n')
            {
                destination.Write((char)source.Read());
                skipped++;
            }

            if (current == line && skipped == column - 1)
            {
                for (int replaced = 0; replaced < size && source.Peek() != -1; replaced++)
                {
                    source.Read();
                }
                destination.Write(value);
            }

            destination.Write(source.ReadToEnd());
        }
    }
}
