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
            // Where the environment names no command interpreter (off Windows), runCommand's
            // %COMSPEC% is the stand-in beside the program (stubs/cmd).
            if (Environment.GetEnvironmentVariable("COMSPEC") == null)
            {
                Environment.SetEnvironmentVariable("COMSPEC", System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Program).Assembly.Location), "cmd"));
            }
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
