// Stand-in for fat32format: `fat32format.exe -y L:` gives logical disk L: of machine.txt (and its
// partition) the file system FAT32 and empties the drive folder L:.
using System;
using System.Linq;

namespace DiskTools
{
    static class Fat32Format
    {
        static int Main(string[] args)
        {
            string letter = args.LastOrDefault(a => a.EndsWith(":"));
            MachineFile machine = MachineFile.Read();
            Instance logical = letter == null ? null : machine.Of("Win32_LogicalDisk").FirstOrDefault(d => string.Equals(d["DeviceID"], letter, StringComparison.OrdinalIgnoreCase));
            if (logical == null)
            {
                Console.Error.WriteLine("fat32format: no volume {0}", letter);
                return 1;
            }

            logical["FileSystem"] = "FAT32";
            logical["FreeSpace"] = logical["Size"];
            Instance link = machine.Of("Win32_LogicalDiskToPartition").FirstOrDefault(l => MachineFile.KeyOf(l["Dependent"]) == logical["DeviceID"]);
            Instance partition = link == null ? null : machine.Of("Win32_DiskPartition").FirstOrDefault(p => p["DeviceID"] == MachineFile.KeyOf(link["Antecedent"]));
            if (partition != null)
                partition["FileSystem"] = "FAT32";
            MachineFile.EmptyDrive(logical["DeviceID"]);
            machine.Write();

            Console.WriteLine("fat32format: {0} formatted as FAT32", logical["DeviceID"]);
            return 0;
        }
    }
}
