// Shared by the disk tool stand-ins (diskpart, fat32format): the instance lines of machine.txt in
// the current directory, read and written back as the WMI stand-in reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DiskTools
{
    class Instance
    {
        public string ClassName;
        public List<KeyValuePair<string, string>> Properties = new List<KeyValuePair<string, string>>();
        public string Line;

        public string this[string name]
        {
            get { return Properties.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault(); }
            set
            {
                int i = Properties.FindIndex(p => p.Key == name);
                if (i >= 0)
                    Properties[i] = new KeyValuePair<string, string>(name, value);
                else
                    Properties.Add(new KeyValuePair<string, string>(name, value));
            }
        }
    }

    class MachineFile
    {
        public const string FileName = "machine.txt";
        public List<Instance> Instances = new List<Instance>();

        public static MachineFile Read()
        {
            MachineFile machine = new MachineFile();
            foreach (string line in File.ReadAllLines(FileName))
            {
                Instance instance = new Instance();
                string[] fields = line.Split('\t');
                if (line.StartsWith("#") || fields.Length < 2)
                    instance.Line = line;
                instance.ClassName = fields[0];
                foreach (string field in fields.Skip(1).Where(f => f.Contains("=")))
                    instance.Properties.Add(new KeyValuePair<string, string>(field.Substring(0, field.IndexOf('=')), field.Substring(field.IndexOf('=') + 1)));
                machine.Instances.Add(instance);
            }
            return machine;
        }

        public IEnumerable<Instance> Of(string className)
        {
            return Instances.Where(i => i.Line == null && i.ClassName == className).ToList();
        }

        public Instance Add(string className, params string[] properties)
        {
            Instance instance = new Instance { ClassName = className };
            for (int i = 0; i + 1 < properties.Length; i += 2)
                instance[properties[i]] = properties[i + 1];
            Instances.Add(instance);
            return instance;
        }

        public void Write()
        {
            File.WriteAllLines(FileName, Instances.Select(i => i.Line ??
                i.ClassName + "\t" + string.Join("\t", i.Properties.Select(p => p.Key + "=" + p.Value))));
        }

        /// <summary>The logical disk of a partition, from its Win32_LogicalDiskToPartition line.</summary>
        public Instance LogicalDiskOf(Instance partition)
        {
            Instance link = Of("Win32_LogicalDiskToPartition").FirstOrDefault(l => KeyOf(l["Antecedent"]) == partition["DeviceID"]);
            return link == null ? null : Of("Win32_LogicalDisk").FirstOrDefault(d => d["DeviceID"] == KeyOf(link["Dependent"]));
        }

        /// <summary>The key value of an object path such as ...DeviceID="C:".</summary>
        public static string KeyOf(string path)
        {
            return path == null || !path.Contains("=") ? null : path.Substring(path.IndexOf('=') + 1).Trim('"');
        }

        /// <summary>A drive folder's contents go, as a format would take them.</summary>
        public static void EmptyDrive(string letter)
        {
            DirectoryInfo drive = new DirectoryInfo(letter);
            if (!drive.Exists)
                return;
            foreach (FileInfo file in drive.GetFiles())
                file.Delete();
            foreach (DirectoryInfo folder in drive.GetDirectories())
                folder.Delete(true);
        }
    }
}
