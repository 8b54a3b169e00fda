/*
 * Runs Program.Main through the assembly entry point. The tests check the language it loads, the
 * error box shown for each start error, and check mode. Check mode reports the last backup or
 * restore result and then clears it, or ends without a window when there is nothing to report or
 * the disk bytes name no partition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using selsaRix;
using SmartRecoveryMain;
using SmartRecoveryMain.Properties;
using Xunit;

namespace SmartRecovery.Tests
{
    /// <summary>Program.Main as the start command runs it, in the test program's folder.</summary>
    public class ProgramTests
    {
        /// <summary>Runs Main; returns the title of the main window it opened, or null.</summary>
        static string Main(params string[] args)
        {
            string title = null;
            // The args array is wrapped as the single object parameter of Main. The script waits
            // for FormEntry, records its title and closes it. The title stays null when Main ends
            // without showing one.
            Ui.Run(() => typeof(FormEntry).Assembly.EntryPoint.Invoke(null, new object[] { args }), Script());
            return title;

            IEnumerable<object> Script()
            {
                while (Ui.Open("FormEntry") == null)
                    yield return null;
                title = Ui.Open("FormEntry").Text;
                Ui.Open("FormEntry").Close();
            }
        }

        [Fact]
        public void StartLoadsTheStoredLanguageAndOpensTheMainWindow()
        {
            using (new Sim(inBin: true))
            {
                Assert.Equal("Smart Recovery", Main());
                Assert.Equal("Backup", StringResource.GetString("FormEntryButtonBackup"));

                // After zh-Hans is stored, both the title and the string resources switch.
                Sim.StoredLanguage("zh-Hans");
                Assert.Equal("智能恢复", Main());
                Assert.Equal("备份", StringResource.GetString("FormEntryButtonBackup"));
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void EachStartErrorShowsItsBoxAndNoWindow()
        {
            using (Sim sim = new Sim(inBin: true))
            {
                var seen = new List<string>();
                // 7Z is not hex, so this is the ParameterError case. The ini is emptied afterwards
                // so that the later cases read the block at 0xE8.
                sim["bioscmos.ini"] = "[SR-100]\nIO_INDEX_ADDR=7Z\n";
                Assert.Null(Main());
                seen.AddRange(Ui.Messages);
                sim["bioscmos.ini"] = "";

                byte[] cmos = System.IO.File.ReadAllBytes("cmos.bin");
                // Changing byte 14 breaks the checksum.
                cmos[0xE8 + 14] = 1;
                System.IO.File.WriteAllBytes("cmos.bin", cmos);
                Assert.Null(Main());
                seen.AddRange(Ui.Messages);

                // A block whose marker is 0 gives NotSupport.
                sim.Block(0xE8, 0);
                Assert.Null(Main());
                seen.AddRange(Ui.Messages);

                // Each error shows its own box, in the order the cases ran.
                Assert.Equal(new[] { Resources.MsgTxtErrorReinstApp, Resources.MsgTxtCmosChecksumError, Resources.MsgTxtMxSrNotSupport }, seen);
            }
        }

        [Fact]
        public void CheckModeReportsAndClearsTheLastResult()
        {
            using (Sim sim = new Sim(inBin: true))
            {
                // Backup result 0 is reported as a backup success. Afterwards all four Backup keys
                // read back as empty.
                sim["D:/home/partimag/comm.ini"] = "[Backup]\nResult=0\nBuildid=7\nByDisk=1\nSourcePart=1\n";
                Assert.NotNull(Main("-check"));
                Assert.Equal(new[] { Resources.MsgTxtBackupSuccess }, Ui.Messages);
                Assert.Equal("", Ini("Backup", "Result") + Ini("Backup", "Buildid") + Ini("Backup", "ByDisk") + Ini("Backup", "SourcePart"));

                // No result left: no window.
                Assert.Null(Main("-check"));

                // Byte 12 holds the command, as the recovery test shows when it reads bytes 8 to
                // 12 back. Only the first 15 bytes are passed back, leaving out the byte whose
                // change gives ChecksumError.
                byte[] block = sim.Cmos(0xE8);
                block[12] = 1;
                sim.Block(0xE8, block.Take(15).ToArray());
                sim["D:/home/partimag/comm.ini"] = "[Restore]\nResult=1\nBuildid=7\n";
                Assert.NotNull(Main("-check"));
                // Restore result 1 is reported as a failure, and the Buildid is kept.
                Assert.Equal(new[] { Resources.MsgTxtRecoveryFail }, Ui.Messages);
                Assert.Equal("7", Ini("Restore", "Buildid"));

                // The clone disk bytes name no partition of the machine.
                block[11] = 2;
                sim.Block(0xE8, block.Take(15).ToArray());
                sim["D:/home/partimag/comm.ini"] = "[Restore]\nResult=1\n";
                Assert.Null(Main("-check"));
                Assert.Equal("1", Ini("Restore", "Result"));
            }
        }

        static string Ini(string section, string key)
        {
            // GetPrivateProfileString gets the default "" and a 256-character buffer, so a missing
            // key reads as an empty string.
            var value = new System.Text.StringBuilder(256);
            QuerySetting.GetPrivateProfileString(section, key, "", value, value.Capacity, "D:/home/partimag/comm.ini");
            return value.ToString();
        }
    }
}
