// The start: runs the game from the title screen and plays the typed commands (standard input, or
// the file given as the first argument), one per line.
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            using (var game = new GameDriver(Console.Out))
            {
                game.Start();
                Console.WriteLine("Type 'help' for the commands.");
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    if (!game.Execute(line))
                    {
                        break;
                    }
                }
            }
            return 0;
        }
    }
}
