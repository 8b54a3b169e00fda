// Stand-in for the Windows host's WMI (System.Management), which Mono has only as calls that
// throw. It answers the queries selsaRix makes from machine.txt in the current directory, read
// anew on each query: one instance a line, the class name, then tab-separated Property=Value
// pairs; '#' starts a comment line. Win32Shutdown stands for the restart: it prints one line.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        internal string className;

        /// <summary>The value as text, or null where the instance has no such property.</summary>
        public object this[string propertyName]
        {
            get
            {
                string value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
            set { properties[propertyName] = value == null ? null : value.ToString(); }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            if (className == "Win32_OperatingSystem" && methodName == "Win32Shutdown")
                Console.WriteLine("{0}: Flags={1}", methodName, inParameters == null ? null : inParameters["Flags"]);
            return new ManagementBaseObject();
        }

        /// <summary>Every instance of the class that machine.txt lists, in file order.</summary>
        internal static ManagementObjectCollection Read(string className)
        {
            List<ManagementObject> instances = new List<ManagementObject>();

            if (File.Exists("machine.txt"))
            {
                foreach (string line in File.ReadAllLines("machine.txt"))
                {
                    string[] fields = line.TrimEnd('\r').Split('\t');
                    if (line.StartsWith("#") || !string.Equals(fields[0].Trim(), className, StringComparison.OrdinalIgnoreCase))
                        continue;

                    ManagementObject mo = new ManagementObject();
                    mo.className = fields[0].Trim();
                    foreach (string field in fields.Skip(1).Where(f => f.Contains("=")))
                        mo.properties[field.Substring(0, field.IndexOf('='))] = field.Substring(field.IndexOf('=') + 1);
                    instances.Add(mo);
                }
            }
            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path)
        {
            className = path;
            Scope = new ManagementScope(@"\\localhost", new ConnectionOptions());
        }

        public ManagementScope Scope { get; set; }

        public void Get()
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return Read(className);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return instances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path, ConnectionOptions options)
        {
            Options = options;
        }

        public ConnectionOptions Options { get; set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>The class is the word after "from" in the query.</summary>
        public ManagementObjectCollection Get()
        {
            string[] words = query.QueryString.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("from", StringComparison.OrdinalIgnoreCase));
            return ManagementObject.Read(from >= 0 && from + 1 < words.Length ? words[from + 1] : "");
        }
    }
}
