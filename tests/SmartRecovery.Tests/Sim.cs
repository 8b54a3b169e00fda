using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using selsaRix;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// A simulated machine in a folder of its own (the current directory while it lives): the
    /// sample machine.txt and cmos.bin, the string tables and the disk tools of the program.
    /// </summary>
    sealed class Sim : IDisposable
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Dir;
        readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

        /// <summary>With inBin the machine is the test program's own folder (where Program.Main
        /// moves to); its files are put back on Dispose.</summary>
        public Sim(bool inBin = false)
        {
            Dir = inBin ? Bin : Path.Combine(Path.GetTempPath(), "sr-" + Guid.NewGuid().ToString("N"));
            if (inBin)
            {
                foreach (string name in new[] { "machine.txt", "cmos.bin" })
                    saved[name] = File.ReadAllBytes(Path.Combine(Bin, name));
            }
            else
            {
                Directory.CreateDirectory(Dir);
                foreach (string name in new[] { "machine.txt", "cmos.bin", "ClonezillaFile.zip", "diskpart.exe", "fat32format.exe" })
                    File.Copy(Path.Combine(Bin, name), Path.Combine(Dir, name));
                Directory.CreateDirectory(Path.Combine(Dir, "LOC"));
                foreach (string table in Directory.GetFiles(Path.Combine(Bin, "LOC")))
                    File.Copy(table, Path.Combine(Dir, "LOC", Path.GetFileName(table)));
            }
            Directory.SetCurrentDirectory(Dir);
            Environment.SetEnvironmentVariable("SystemDrive", "C:");
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            StoredLanguage(null);
            StringResource.InitResource("en");
        }

        public string this[string file]
        {
            get { return File.ReadAllText(Path.Combine(Dir, file)); }
            set
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, file)));
                File.WriteAllText(Path.Combine(Dir, file), value);
            }
        }

        public void Machine(string from, string to)
        {
            Assert(this["machine.txt"].Contains(from), from);
            this["machine.txt"] = this["machine.txt"].Replace(from, to);
        }

        /// <summary>Bytes 0 to 14 of the SmartRecovery block at address, the checksum after them.</summary>
        public void Block(int address, params byte[] block)
        {
            byte[] cmos = File.ReadAllBytes("cmos.bin");
            block.CopyTo(cmos, address);
            cmos[address + 15] = (byte)block.Sum(b => b);
            File.WriteAllBytes("cmos.bin", cmos);
        }

        public byte[] Cmos(int address)
        {
            return File.ReadAllBytes("cmos.bin").Skip(address).Take(16).ToArray();
        }

        static void Assert(bool condition, string what)
        {
            if (!condition)
                throw new InvalidOperationException("machine.txt has no " + what);
        }

        public static void StoredLanguage(string language)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Selmeria\SmartRecovery"))
            {
                if (language == null)
                    key.DeleteValue("Language", false);
                else
                    key.SetValue("Language", language);
            }
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(Bin);
            foreach (var file in saved)
                File.WriteAllBytes(Path.Combine(Bin, file.Key), file.Value);
            if (saved.Count > 0 && Directory.Exists(Path.Combine(Bin, "D:")))
                Directory.Delete(Path.Combine(Bin, "D:"), true);
            if (saved.Count > 0)
                File.Delete(Path.Combine(Bin, "bioscmos.ini"));
            if (saved.Count == 0)
                Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Drives forms on the calling thread: a timer answers each message box the code raises (the
    /// answers queued, else OK) and between boxes runs the script's steps, one a tick.
    /// </summary>
    static class Ui
    {
        public static readonly List<string> Messages = new List<string>();
        /// <summary>What reached Application.ThreadException, which the program hands to its
        /// own handler.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        static readonly Queue<DialogResult> answers = new Queue<DialogResult>();

        public static void Answer(params DialogResult[] results)
        {
            foreach (DialogResult result in results)
                answers.Enqueue(result);
        }

        public static void Run(Action start, IEnumerable<object> script = null, int seconds = 90)
        {
            IEnumerator<object> steps = script == null ? null : script.GetEnumerator();
            bool busy = false, timedOut = false;
            DateTime end = DateTime.Now.AddSeconds(seconds);
            Timer timer = new Timer { Interval = 100 };
            Control pump = new Control();
            pump.CreateControl();
            Messages.Clear();

            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                {
                    Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
                    return;
                }
                if (DateTime.Now > end && !timedOut)
                {
                    steps = null;
                    timedOut = true;
                    // From the message loop, so that a box the closing shows is answered.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        pump.BeginInvoke((Action)form.Close);
                }
                if (busy || steps == null)
                    return;
                // The step runs from the message loop, not inside the tick: a timer does not tick
                // again until its handler returns, and a step may open a dialog.
                busy = true;
                pump.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (steps != null && !steps.MoveNext())
                            steps = null;
                    }
                    finally
                    {
                        busy = false;
                    }
                }));
            };
            answers.Clear();
            Errors.Clear();
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => Errors.Add(e.Exception);
            Application.ThreadException += onError;
            timer.Start();
            try
            {
                start();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
                pump.Dispose();
                Application.ThreadException -= onError;
            }
            if (timedOut)
                throw new TimeoutException("the forms did not finish");
        }

        /// <summary>Steps that wait until the condition holds.</summary>
        public static IEnumerable<object> Until(Func<bool> condition)
        {
            while (!condition())
                yield return null;
        }

        /// <summary>Clicks from the message loop, so that a dialog it opens leaves the script
        /// running.</summary>
        public static void Click(Control form, string button)
        {
            Button b = Get<Button>(form, button);
            form.BeginInvoke((Action)(() => b.PerformClick()));
        }

        public static Form Open(string name)
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == name && f.Visible);
        }

        public static void Call(object form, string method)
        {
            form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
