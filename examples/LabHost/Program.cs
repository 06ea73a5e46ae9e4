/*
 * Reads commands one line at a time, from the file named by the first argument or else standard
 * input, and runs each through a Host that prints to the console.
 */
using System;
using System.IO;

namespace LabHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(Console.Out);
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                host.Execute(line);
            }
            return 0;
        }
    }
}
