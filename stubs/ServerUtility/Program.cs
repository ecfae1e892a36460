// Stand-in for ServerUtility.exe, the service utility that the scheduler's restart plan launches with
// "EMPTY /restart". The real utility is not part of this project. This one only records the command it got:
// one line (time and arguments) appended to ServerUtility.log in its own folder.
using System;
using System.IO;

namespace ServerUtility
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + string.Join(" ", args);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerUtility.log"), line + Environment.NewLine);
            Console.WriteLine(line);
            return 0;
        }
    }
}
