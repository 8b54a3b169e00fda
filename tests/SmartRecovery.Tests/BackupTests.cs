using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using selsaRix;
using SmartRecoveryMain;
using SmartRecoveryMain.Properties;
using Xunit;

namespace SmartRecovery.Tests
{
    public class BackupTests
    {
        static IEnumerable<object> UntilListed(Form backup)
        {
            return Ui.Until(() => Ui.Get<ComboBox>(backup, "comboBoxSource").Items.Count > 0);
        }

        [Fact]
        public void BackupToABootableFatDestinationWritesTheSettingsAndRestarts()
        {
            using (Sim sim = new Sim())
            {
                sim.Block(0xE8, (byte)'*', 3, 0, 0, 0, 2, 3, 1, 0, 0, 0, 0, 1);
                sim["D:/home/partimag/comm.ini"] = "[Restore]\nResult=\n";
                Directory.CreateDirectory("D:/home/partimag/SR-100_7");
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                MxGeneralIo.mxSetIoData(IntPtr.Zero, 0xB2, 0, 1);
                FormBackup backup = new FormBackup();
                var texts = new List<string>();
                StringWriter stdout = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(stdout);

                try
                {
                    Ui.Run(() => backup.ShowDialog(), Script());
                }
                finally
                {
                    Console.SetOut(console);
                }

                IEnumerable<object> Script()
                {
                    foreach (object step in UntilListed(backup))
                        yield return step;
                    texts.AddRange(Ui.Get<ComboBox>(backup, "comboBoxSource").Items.Cast<string>());
                    texts.AddRange(Ui.Get<ComboBox>(backup, "comboBoxDestination").Items.Cast<string>());
                    texts.Add(Ui.Get<Label>(backup, "labelSourceInfo").Text);
                    texts.Add(Ui.Get<Label>(backup, "labelDest").Text);

                    TextBox buildId = Ui.Get<TextBox>(backup, "textBoxBuildId");
                    buildId.Text = "7 x";
                    Ui.Call(backup, "textBoxBuildId_Validated");
                    texts.Add(Ui.Get<Label>(backup, "labelFolderName").Text);
                    buildId.Text = "7";
                    Ui.Call(backup, "textBoxBuildId_Validated");
                    texts.Add(Ui.Get<Label>(backup, "labelFolderName").Text);
                    Ui.Get<RichTextBox>(backup, "richTextBoxImageDescription").Text = "line image";

                    Ui.Answer(DialogResult.Yes, DialogResult.OK);
                    Ui.Click(backup, "buttonBackup");
                }

                Assert.Equal("Disk - C:", texts[0]);
                Assert.Equal("Partition - C:", texts[1]);
                Assert.Equal("D:", texts[2]);
                Assert.Contains("Model: SATA SSD", texts[3]);
                Assert.Contains("Used space: 22.37 GB (24,022,208,512) Bytes", texts[3]);
                Assert.Contains("USB Flash Disk", texts[4]);
                Assert.Contains("Free space: 27.94 GB (30,000,000,000) Bytes", texts[4]);
                Assert.Equal(new[] { "SR-100_7 x", "SR-100_7" }, texts.Skip(5));
                Assert.Equal(new[] { Resources.MsgTxtInvalidBuildId, Resources.MsgTxtStartBackup, Resources.MsgTxtBackupRestart }, Ui.Messages);

                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                Assert.Equal(new byte[] { 0x00, 0x01, 0x0A, 0x01, 0 }, sim.Cmos(0xE8).Skip(8).Take(5));
                string comm = sim["D:/home/partimag/comm.ini"];
                Assert.Contains("Buildid=7_1", comm);
                Assert.Contains("ByDisk=1", comm);
                Assert.Contains("SourcePart=1", comm);
                Assert.Equal("line image", sim["D:/home/partimag/SR-100_7_1.txt"]);
                Assert.Equal(0x79, FirmwareTests.WatchdogPort());
                Assert.Contains("Win32Shutdown: Flags=2", stdout.ToString());
            }
        }

        [Fact]
        public void BackupChecksTheDestinationAndWritesNothingWhenCancelled()
        {
            using (Sim sim = new Sim())
            {
                sim["D:/home/partimag/comm.ini"] = "[Restore]\nResult=\n";
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                byte[] cmos = File.ReadAllBytes("cmos.bin");
                FormBackup backup = new FormBackup();

                sim.Machine("Win32_LogicalDisk\tDeviceID=D:\tDriveType=2\tFileSystem=FAT32\tFreeSpace=30000000000", "Win32_LogicalDisk\tDeviceID=D:\tDriveType=2\tFileSystem=FAT32\tFreeSpace=1000");
                Ui.Run(() => backup.ShowDialog(), Script());

                IEnumerable<object> Script()
                {
                    foreach (object step in UntilListed(backup))
                        yield return step;
                    // Too little space: Cancel.
                    Ui.Answer(DialogResult.Cancel);
                    Ui.Click(backup, "buttonBackup");
                    foreach (object step in Ui.Until(() => Ui.Messages.Count == 1 && Ui.Get<Button>(backup, "buttonBackup").Enabled))
                        yield return step;
                    // Too little space: OK; start: Yes; restart: Cancel.
                    Ui.Answer(DialogResult.OK, DialogResult.Yes, DialogResult.Cancel);
                    Ui.Click(backup, "buttonBackup");
                }

                Assert.Equal(new[] { Resources.MsgTxtBackupSizeNotEnough, Resources.MsgTxtBackupSizeNotEnough, Resources.MsgTxtStartBackup, Resources.MsgTxtBackupRestart }, Ui.Messages);
                Assert.Equal(cmos, File.ReadAllBytes("cmos.bin"));
                Assert.Equal("[Restore]\nResult=\n", sim["D:/home/partimag/comm.ini"]);

                sim.Machine("Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE1", "#");
                backup = new FormBackup();
                Ui.Run(() => backup.ShowDialog(), NoDisk());

                IEnumerable<object> NoDisk()
                {
                    foreach (object step in UntilListed(backup))
                        yield return step;
                    Ui.Click(backup, "buttonBackup");
                    foreach (object step in Ui.Until(() => Ui.Messages.Count == 1))
                        yield return step;
                    backup.Close();
                }

                Assert.Equal(new[] { Resources.MsgTxtNoDisk }, Ui.Messages);
            }
        }
    }
}
