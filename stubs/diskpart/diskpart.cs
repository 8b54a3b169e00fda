// Stand-in for Windows' diskpart: `diskpart.exe /s <script>` carries out the script lines that
// FormProcessBackup writes on the disks of machine.txt in the current directory, and makes the
// drive folder of an assigned letter.
using System;
using System.IO;
using System.Linq;

namespace DiskTools
{
    static class Diskpart
    {
        static int Main(string[] args)
        {
            int s = Array.IndexOf(args, "/s");
            if (s < 0 || s + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: diskpart /s <script>");
                return 1;
            }

            MachineFile machine = MachineFile.Read();
            Instance disk = null, partition = null;

            foreach (string raw in File.ReadAllLines(args[s + 1]))
            {
                string[] words = raw.Trim().ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string command = string.Join(" ", words.Take(2));
                Console.WriteLine("DISKPART> " + raw.Trim());

                if (command == "select disk")
                {
                    disk = machine.Of("Win32_DiskDrive").FirstOrDefault(d => d["Index"] == words[2]);
                    partition = null;
                }
                else if (command == "clean" && disk != null)
                {
                    foreach (Instance part in machine.Of("Win32_DiskPartition").Where(p => p["DiskIndex"] == disk["Index"]))
                    {
                        Instance logical = machine.LogicalDiskOf(part);
                        machine.Instances.RemoveAll(i => i == part || i == logical ||
                            (i.ClassName == "Win32_LogicalDiskToPartition" && MachineFile.KeyOf(i["Antecedent"]) == part["DeviceID"]) ||
                            (i.ClassName == "Win32_DiskDriveToDiskPartition" && MachineFile.KeyOf(i["Dependent"]) == part["DeviceID"]));
                    }
                    disk["Partitions"] = "0";
                    partition = null;
                }
                else if (command == "create partition" && disk != null)
                {
                    string id = string.Format("Disk #{0}, Partition #0", disk["Index"]);
                    partition = machine.Add("Win32_DiskPartition", "DeviceID", id, "Index", "0", "DiskIndex", disk["Index"],
                        "Bootable", "False", "BootPartition", "False", "Size", (ulong.Parse(disk["Size"]) - 1048576).ToString());
                    machine.Add("Win32_DiskDriveToDiskPartition",
                        "Antecedent", string.Format("\\\\SR\\root\\cimv2:Win32_DiskDrive.DeviceID=\"{0}\"", disk["DeviceID"].Replace("\\", "\\\\")),
                        "Dependent", string.Format("\\\\SR\\root\\cimv2:Win32_DiskPartition.DeviceID=\"{0}\"", id));
                    disk["Partitions"] = "1";
                }
                else if (command == "select partition" && disk != null)
                {
                    partition = machine.Of("Win32_DiskPartition").FirstOrDefault(p => p["DiskIndex"] == disk["Index"] &&
                        p["Index"] == (int.Parse(words[2]) - 1).ToString());
                }
                else if (command == "active" && partition != null)
                {
                    partition["Bootable"] = "True";
                    partition["BootPartition"] = "True";
                }
                else if (words.FirstOrDefault() == "format" && partition != null)
                {
                    // The file system is kept on the partition line too, for a letter assigned later.
                    string fileSystem = words.Where(w => w.StartsWith("fs=")).Select(w => w.Substring(3).ToUpperInvariant()).FirstOrDefault() ?? "NTFS";
                    partition["FileSystem"] = fileSystem;
                    Instance logical = machine.LogicalDiskOf(partition);
                    if (logical != null)
                    {
                        logical["FileSystem"] = fileSystem;
                        logical["FreeSpace"] = logical["Size"];
                        MachineFile.EmptyDrive(logical["DeviceID"]);
                    }
                }
                else if (words.FirstOrDefault() == "assign" && partition != null)
                {
                    string letter = words.Where(w => w.StartsWith("letter=")).Select(w => w.Substring(7).ToUpperInvariant()).First() + ":";
                    machine.Add("Win32_LogicalDisk", "DeviceID", letter, "DriveType", "3", "FileSystem", partition["FileSystem"] ?? "RAW",
                        "FreeSpace", partition["Size"], "Size", partition["Size"]);
                    machine.Add("Win32_LogicalDiskToPartition",
                        "Antecedent", string.Format("\\\\SR\\root\\cimv2:Win32_DiskPartition.DeviceID=\"{0}\"", partition["DeviceID"]),
                        "Dependent", string.Format("\\\\SR\\root\\cimv2:Win32_LogicalDisk.DeviceID=\"{0}\"", letter));
                    Directory.CreateDirectory(letter);
                }
                else if (command == "exit")
                {
                    break;
                }
                else if (command != "")
                {
                    Console.WriteLine("There is no disk or partition selected, or the command is not known.");
                }
            }

            machine.Write();
            return 0;
        }
    }
}
