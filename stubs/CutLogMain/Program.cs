// Stand-in for CutLogMain.exe, the CutLog main program that Loader.exe starts last; the program
// itself is not in this source. It only says that it was started, and from where.
using System;

namespace CutLogMain
{
    class Program
    {
        static void Main()
        {
            Console.WriteLine("CutLogMain started from " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
