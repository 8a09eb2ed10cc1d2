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
                Engine.Run(CommandLine.Parse(args), Console.Out);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
