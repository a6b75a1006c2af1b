// Stand-in for PascalABC.NET's system unit PABCSystem: only the members this program calls,
// doing their work through the .NET library.
using System;
using System.IO;
using System.Threading;

namespace PABCSystem
{
    public static class PABCSystem
    {
        static readonly Random rnd = new Random();
        
        public static void Sleep(int ms) => Thread.Sleep(ms);
        
        public static string[] ReadAllLines(string path) => File.ReadAllLines(path);
        
        public static void Write(string s) => Console.Write(s);
        
        public static void Writeln(string s) => Console.WriteLine(s);
        
        ///<summary> Случайное число на [0; 1); rnd разделён между потоками тестера </summary>
        public static double Random()
        {
            lock (rnd) return rnd.NextDouble();
        }
    }
}
