/*
 * Checks that the recovery window's two beep previews drive the speaker. Standard error is pointed
 * at a file in the simulated machine's folder, a scripted run clicks each preview and times the
 * background player, and then the file's speaker lines and the timings are checked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using selsaRix;
using SmartRecoveryMain;
using Xunit;

namespace SmartRecovery.Tests
{
    public class BeepTests
    {
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int from, int to);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);
        [DllImport("libc")] static extern int close(int fd);

        [Fact]
        public void PreviewsPlayTheirTonesOnTheSpeakerPorts()
        {
            using (Sim sim = new Sim())
            {
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                var seconds = new List<double>();
                // The speaker stand-in reports on the process's standard error.
                int saved = dup(2), file = open(Path.Combine(sim.Dir, "speaker.txt"), 0x241, 420);
                dup2(file, 2);
                try
                {
                    FormRecovery recovery = new FormRecovery();
                    Ui.Run(() => recovery.ShowDialog(), Script());

                    IEnumerable<object> Script()
                    {
                        BackgroundWorker player = null;
                        foreach (string button in new[] { "buttonSuccessPreview", "buttonFailPreview" })
                        {
                            Stopwatch watch = Stopwatch.StartNew();
                            Ui.Click(recovery, button);
                            // Waiting first for the worker to be busy keeps the next wait from
                            // passing before playback starts; player is set inside this condition.
                            foreach (object step in Ui.Until(() => (player = Ui.Get<BackgroundWorker>(recovery, "backgroundPlayBeep")) != null && player.IsBusy))
                                yield return step;
                            foreach (object step in Ui.Until(() => !player.IsBusy))
                                yield return step;
                            seconds.Add(watch.Elapsed.TotalSeconds);
                        }
                        recovery.Close();
                    }
                }
                finally
                {
                    // Standard error is restored before the file is closed, so descriptor 2 never
                    // points at a closed file.
                    dup2(saved, 2);
                    close(file);
                    close(saved);
                }

                string[] tone = { "speaker on 750 Hz", "speaker off", "speaker on 750 Hz", "speaker off", "speaker on 750 Hz", "speaker off", "speaker off" };
                // Both previews must write the same seven lines, so the expected list is the tone
                // twice; other lines on standard error are ignored.
                Assert.Equal(tone.Concat(tone), File.ReadAllLines(Path.Combine(sim.Dir, "speaker.txt")).Where(l => l.StartsWith("speaker")));
                // The success preview must take over 7 seconds, and the fail preview over 1.7
                // seconds but less than the success preview.
                Assert.True(seconds[0] > 7 && seconds[1] > 1.7 && seconds[1] < seconds[0], string.Join(", ", seconds));
            }
        }
    }
}
