using System;

namespace DorvoDex
{
    /// <summary>
    /// The start of dorvodex.exe.
    /// </summary>
    internal static class Program
    {
        internal static int Main(string[] args)
        {
            try
            {
                CommandLine.Parse(args);
                return 0;
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
