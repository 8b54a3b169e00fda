using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SmartRecoveryMain;
using Xunit;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// A job that ends the program runs in a process of its own, this test program started again:
    /// Program.Main, a click on a main window button, then a script of the test's class.
    /// </summary>
    static class Child
    {
        /// <summary>args: the test class, its static script method, the main window button. The
        /// exit code is 0 only where the program ends the process itself.</summary>
        static int Main(string[] args)
        {
            MethodInfo script = Type.GetType(args[0]).GetMethod(args[1], BindingFlags.NonPublic | BindingFlags.Static);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Console.WriteLine(string.Join(Environment.NewLine, Ui.Messages));
            Ui.Run(() => typeof(FormEntry).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }), Steps());
            return 1;

            IEnumerable<object> Steps()
            {
                foreach (object step in Ui.Until(() => Ui.Open("FormEntry") != null))
                    yield return step;
                Ui.Click(Ui.Open("FormEntry"), args[2]);
                foreach (object step in (IEnumerable<object>)script.Invoke(null, null))
                    yield return step;
            }
        }

        /// <summary>Steps that wait until the window is open and has listed its sources.</summary>
        public static IEnumerable<object> Listed(string window)
        {
            return Ui.Until(() => Ui.Open(window) != null && Ui.Get<ComboBox>(Ui.Open(window), "comboBoxSource").Items.Count > 0);
        }

        /// <summary>Runs the script on the machine of the test program's folder (Sim inBin) and
        /// waits for the program to end; returns what it printed, the message boxes last.</summary>
        public static string Run(Type test, string script, string button)
        {
            ProcessStartInfo start = new ProcessStartInfo(Assembly.GetExecutingAssembly().Location, test.FullName + " " + script + " " + button)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> errors = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("the program did not end: " + output.Result);
                }
                Assert.Equal(0, process.ExitCode);
                return errors.Result + output.Result;
            }
        }
    }
}
