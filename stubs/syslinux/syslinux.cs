// Stand-in for the Clonezilla payload's utils/win32/syslinux.exe: `syslinux.exe -m -a -f -i L:`
// stands for writing the boot record and boot loader; it writes the boot loader file ldlinux.sys
// into the drive folder L: and says so.
using System;
using System.IO;
using System.Linq;

static class Syslinux
{
    static int Main(string[] args)
    {
        string letter = args.LastOrDefault(a => a.EndsWith(":"));
        if (letter == null || !Directory.Exists(letter))
        {
            Console.Error.WriteLine("syslinux: no volume {0}", letter);
            return 1;
        }

        File.WriteAllText(Path.Combine(letter, "ldlinux.sys"), "SYSLINUX boot loader stand-in\n");
        Console.WriteLine("syslinux: boot record and ldlinux.sys written to {0}", letter);
        return 0;
    }
}
