// Stand-in for the TORRITIX setup program that AppUpdate's Install button starts (the real
// installer is not available here): it only leaves a marker file beside itself.
using System;
using System.IO;

class Setup
{
    static void Main()
    {
        File.WriteAllText(typeof(Setup).Assembly.Location + ".installed", DateTime.Now.ToString("s"));
    }
}
