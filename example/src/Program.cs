using System;
using System.IO;

namespace Squid.Example
{
    /// <summary>
    /// Plays the Unity editor's part for the Squid editor extension: reads commands from the file
    /// given as the argument, or else from standard input, one a line, and prints their answers.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            Session session = new Session(Console.Out);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                session.Run(line);
            }
            return 0;
        }
    }
}
