/*
 * Tests FormRecovery. Its fields come from CMOS and the stored boot time, and its number boxes are
 * clamped to their ranges. Images of this model are listed with details and can be deleted, and
 * the sources depend on the mode. Manual, Auto and None starts each save settings in their own
 * way. Images builds an image store on D:, and Show opens the form and runs a script only once the
 * listing is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using selsaRix;
using SmartRecoveryMain;
using SmartRecoveryMain.Properties;
using Xunit;

namespace SmartRecovery.Tests
{
    public class RecoveryTests
    {
        /// <summary>Images on D:: SR-100_7 and SR-100_8 (with details) of this model, one of another
        /// model, one without its .ini; the stored restore build id is 8.</summary>
        static void Images(Sim sim)
        {
            sim["D:/home/partimag/comm.ini"] = "[Restore]\nBuildid=8\nBeep=1\n";
            // Every folder gets a 2000-byte image and a 63-byte creation file.
            foreach (string image in new[] { "SR-100_7", "SR-100_8", "OTHER_1", "SR-100_9" })
            {
                sim["D:/home/partimag/" + image + "/sda1.img"] = new string('x', 2000);
                sim["D:/home/partimag/" + image + "/clonezilla-img"] = "This image was saved by Clonezilla at 2026-12-01 10:00:00 UTC.\n";
            }
            // OTHER_1's .ini also names model SR-100, yet it is never listed. SR-100_9 has no .ini
            // and is not listed either.
            foreach (string image in new[] { "SR-100_7", "SR-100_8", "OTHER_1" })
                sim["D:/home/partimag/" + image + ".ini"] = "[ImageInfo]\nModelName=SR-100\nBuildid=" + image.Split('_')[1] + "\nImageChecksum=c" + image + "\n";
            // The disk file marks SR-100_8 as a backup by disk, and the .txt holds its
            // description. With the 4-byte disk file the folder totals 2000 + 63 + 4 = 2067 bytes,
            // shown as 2067 / 1024 = 2.02 KB.
            sim["D:/home/partimag/SR-100_8/disk"] = "sda\n";
            sim["D:/home/partimag/SR-100_8.txt"] = "before the update";
        }

        /// <summary>Shows Recovery as the main window does, with the script run once it lists.</summary>
        static FormRecovery Show(Func<FormRecovery, IEnumerable<object>> script)
        {
            FormRecovery recovery = new FormRecovery();
            Ui.Run(() => recovery.ShowDialog(), Listed());
            return recovery;

            IEnumerable<object> Listed()
            {
                // Listing is done once a source appears, or once None is checked because there is
                // nothing to list.
                foreach (object step in Ui.Until(() => Ui.Get<ComboBox>(recovery, "comboBoxSource").Items.Count > 0 || Ui.Get<RadioButton>(recovery, "radioButtonNone").Checked))
                    yield return step;
                foreach (object step in script(recovery))
                    yield return step;
            }
        }

        /// <summary>
        /// Written as an iterator so that it can be concatenated after other script steps.
        /// </summary>
        static IEnumerable<object> Close(Form form)
        {
            form.Close();
            yield break;
        }

        [Fact]
        public void FieldsComeFromCmosAndTheBootTimeAndNumberBoxesAreClamped()
        {
            using (Sim sim = new Sim())
            {
                // The block holds mode 2 (Auto) and sets the disk bytes. Its remaining bytes come
                // back as a timeout of 2, a count of 4 and a retry of 2.
                sim.Block(0xE8, (byte)'*', 2, 0, 0, 0, 1, 4, 2, 0, 1, 0x0A, 1, 0);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Selmeria\SmartRecovery"))
                    key.SetValue("BootTime", "95");
                // The private static bootTime is set to -1 so that the box shows the registry
                // value just written.
                typeof(QuerySetting).GetField("bootTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                var shown = new List<string>();
                var clamped = new List<string>();

                Show(recovery => Script(recovery));

                IEnumerable<object> Script(FormRecovery recovery)
                {
                    foreach (string box in new[] { "textBoxLastBootTime", "textBoxBootFailTimeout", "textBoxBootFailCount", "textBoxRecoveryRetry" })
                        shown.Add(Ui.Get<TextBox>(recovery, box).Text);
                    shown.Add(Ui.Get<RadioButton>(recovery, "radioButtonAuto").Checked.ToString());
                    // The count goes from 9 to 5, the timeout from 1 to 2, the retry from 7 to 3
                    // and the period from 0 to 1. A count of 3 is in range, so five entries give
                    // only four messages.
                    foreach (var entry in new[] { Tuple.Create("textBoxBootFailCount", "9"), Tuple.Create("textBoxBootFailTimeout", "1"),
                        Tuple.Create("textBoxRecoveryRetry", "7"), Tuple.Create("textBoxRecoveryPeriodDay", "0"), Tuple.Create("textBoxBootFailCount", "3") })
                    {
                        TextBox box = Ui.Get<TextBox>(recovery, entry.Item1);
                        box.Text = entry.Item2;
                        // The private Validated handler is called directly, since setting Text
                        // alone does not run it.
                        recovery.GetType().GetMethod("textBox_Validated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(recovery, new object[] { box, EventArgs.Empty });
                        clamped.Add(box.Text);
                    }
                    shown.AddRange(Ui.Messages);
                    recovery.Close();
                    yield break;
                }

                Assert.Equal(new[] { "1.58", "2", "4", "2", "True" }, shown.Take(5));
                Assert.Equal(new[] { "5", "2", "3", "1", "3" }, clamped);
                Assert.Equal(new[] { "Value must be between 1 and 5.", "Value must be between 2 and 10.", "Value must be between 1 and 3.", "Value must be between 1 and 2000." }, shown.Skip(5));
            }
        }

        [Fact]
        public void ImagesOfThisModelAreListedWithDetailsAndOneIsDeleted()
        {
            using (Sim sim = new Sim())
            {
                Images(sim);
                // Image 6 has no checksum, creation file or disk file. Its fields stay blank, and
                // it counts as a backup by partition.
                sim["D:/home/partimag/SR-100_6.ini"] = "[ImageInfo]\nModelName=SR-100\nBuildid=6\n";
                sim["D:/home/partimag/SR-100_6/sda1.img"] = "x";
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                var listed = new List<string>();
                string selected = null, details = null, noCreationFile = null;

                Show(recovery => Script(recovery));

                IEnumerable<object> Script(FormRecovery recovery)
                {
                    ComboBox images = Ui.Get<ComboBox>(recovery, "comboBoxImageFolder");
                    listed = images.Items.Cast<string>().ToList();
                    // SR-100_8 is selected first because comm.ini stores restore build 8.
                    selected = images.Text;
                    details = Ui.Get<RichTextBox>(recovery, "richTextBoxImageInfo").Text;
                    images.SelectedIndex = listed.IndexOf("SR-100_6");
                    noCreationFile = Ui.Get<RichTextBox>(recovery, "richTextBoxImageInfo").Text;
                    images.SelectedIndex = listed.IndexOf("SR-100_7");
                    // Yes confirms the deletion and OK closes the completion box.
                    Ui.Answer(DialogResult.Yes, DialogResult.OK);
                    Ui.Click(recovery, "buttonDelete");
                    // Waits for both the completion message and the list to shrink by one.
                    foreach (object step in Ui.Until(() => Ui.Messages.Contains(Resources.MsgTxtDeleteImageComplete) && images.Items.Count == listed.Count - 1))
                        yield return step;
                    recovery.Close();
                }

                Assert.Equal(new[] { "SR-100_6", "SR-100_7", "SR-100_8" }, listed.OrderBy(i => i));
                Assert.Equal("SR-100_8", selected);
                Assert.Equal("Model nameSR-100\nImage ID8\nImage checksumcSR-100_8\nImage created2026-12-01 10:00:00 UTC\n" +
                    "Image creation methodBackup by disk\nImage size2.02 KB\nImage description\nbefore the update", details.Replace(Environment.NewLine, "\n"));
                Assert.Contains("Image ID6\nImage checksum\nImage created\nImage creation methodBackup by partition\n", noCreationFile.Replace(Environment.NewLine, "\n"));
                // The folder and the .ini of image 7 are both removed, and image 8 is untouched.
                Assert.False(Directory.Exists("D:/home/partimag/SR-100_7"));
                Assert.False(File.Exists("D:/home/partimag/SR-100_7.ini"));
                Assert.True(File.Exists("D:/home/partimag/SR-100_8.ini"));
            }
        }

        [Fact]
        public void ImagesAreListedWithoutAStoredRestore()
        {
            using (Sim sim = new Sim())
            {
                Images(sim);
                // Without comm.ini the images are still listed, and none is selected by build id.
                File.Delete("D:/home/partimag/comm.ini");
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                var listed = new List<string>();

                Show(recovery =>
                {
                    listed = Ui.Get<ComboBox>(recovery, "comboBoxImageFolder").Items.Cast<string>().ToList();
                    return Close(recovery);
                });

                Assert.Equal(new[] { "SR-100_7", "SR-100_8" }, listed.OrderBy(i => i));
            }
        }

        [Fact]
        public void PluginListsUsbDisksOnly()
        {
            using (Sim sim = new Sim())
            {
                // Adds a second, IDE disk with logical disk E:.
                sim["machine.txt"] += "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE2\tPNPDeviceID=X\tIndex=2\tInterfaceType=IDE\tModel=Data Disk\tPartitions=1\tSize=8000000000\tSignature=7\n" +
                    "Win32_DiskPartition\tDeviceID=Disk #2, Partition #0\tIndex=0\tDiskIndex=2\tBootable=True\tBootPartition=True\tSize=7999000000\n" +
                    "Win32_LogicalDisk\tDeviceID=E:\tDriveType=3\tFileSystem=FAT\tFreeSpace=1\tSize=7999000000\n" +
                    "Win32_LogicalDiskToPartition\tAntecedent=\\\\SR\\root\\cimv2:Win32_DiskPartition.DeviceID=\"Disk #2, Partition #0\"\tDependent=\\\\SR\\root\\cimv2:Win32_LogicalDisk.DeviceID=\"E:\"\n";
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                var manual = new List<string>();
                var plugin = new List<string>();

                Show(recovery => Script(recovery));

                IEnumerable<object> Script(FormRecovery recovery)
                {
                    ComboBox sources = Ui.Get<ComboBox>(recovery, "comboBoxSource");
                    manual = sources.Items.Cast<string>().ToList();
                    Ui.Get<RadioButton>(recovery, "radioButtonPlugin").Checked = true;
                    plugin = sources.Items.Cast<string>().ToList();
                    recovery.Close();
                    yield break;
                }

                // Manual mode lists every logical disk, while Plugin keeps only the one on a USB
                // disk.
                Assert.Equal(new[] { "D: (USB Flash Disk)", "E: (Data Disk)" }, manual);
                Assert.Equal(new[] { "D: (USB Flash Disk)" }, plugin);
            }
        }

        [Fact]
        public void ManualRecoveryWritesCmosAndCommIniRestartsAndEndsTheProgram()
        {
            using (Sim sim = new Sim(inBin: true))
            {
                Images(sim);
                // The block is in mode 3, Manual, with zeros in bytes 8 to 12.
                sim.Block(0xE8, (byte)'*', 3, 0, 0, 0, 1, 1, 1, 0, 0, 0, 0, 0);

                string output = Child.Run(typeof(RecoveryTests), nameof(StartFromTheMainWindow), "buttonRecovery");

                // The output must end with the recovery and restart messages, so nothing follows
                // them.
                Assert.EndsWith(Resources.MsgTxtRecoveryNow + Environment.NewLine + Resources.MsgTxtRestartRequired + Environment.NewLine, output);
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                // Byte 1 stays 3. Bytes 8 to 12 hold the OS disk, 0x00 and 0x01, and the clone
                // disk, 0x0A and 0x01, followed by command 1. 0x0A is 1 << 3 | 2, which matches
                // the USB disk's Bus Number 1 and Target Id 2.
                Assert.Equal(new byte[] { 3 }.Concat(new byte[] { 0x00, 0x01, 0x0A, 0x01, 1 }), sim.Cmos(0xE8).Skip(1).Take(1).Concat(sim.Cmos(0xE8).Skip(8).Take(5)));
                string comm = sim["D:/home/partimag/comm.ini"];
                // Buildid=8 comes from the stored restore settings, and Mode=3 matches Manual.
                foreach (string line in new[] { "Mode=3", "Beep=1", "OS_BusDevFun=0", "OS_PortPartition=1", "Buildid=8", "Period=0" })
                    Assert.Contains(line, comm);
                Assert.Contains("port 0xB2 <- 0x79", output);
                // Flags 2 of Win32Shutdown is a reboot.
                Assert.Contains("Win32Shutdown: Flags=2", output);
            }
        }

        /// <summary>In the Child: Recovery, once it lists, started with Yes and then OK on the
        /// restart prompt.</summary>
        static IEnumerable<object> StartFromTheMainWindow()
        {
            foreach (object step in Child.Listed("FormRecovery"))
                yield return step;
            foreach (object step in Start((FormRecovery)Ui.Open("FormRecovery"), DialogResult.Yes, DialogResult.OK))
                yield return step;
        }

        static IEnumerable<object> Start(FormRecovery recovery, params DialogResult[] answers)
        {
            // The answers are given before the click so that the prompts opened by the click
            // receive them.
            Ui.Answer(answers);
            Ui.Click(recovery, "buttonStartRecovery");
            yield break;
        }

        [Fact]
        public void AutoRecoverySignalsTheService()
        {
            using (Sim sim = new Sim())
            {
                Images(sim);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // Without the service running the settings are saved all the same and the window closes.
                Show(recovery => AutoWithBootFailCount(recovery, "5"));
                Assert.Empty(Ui.Errors);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                Assert.Equal(5u, QuerySetting.GetBootFailCount());

                // The event is created unsignalled. WaitOne(0) then shows that the form set it
                // during the Auto start.
                using (EventWaitHandle service = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\SelmeriaSmartRecoveryEvent"))
                {
                    Show(recovery => AutoWithBootFailCount(recovery, "4"));
                    Assert.True(service.WaitOne(0));
                }

                // Closing, Mono validates the empty period box too.
                Assert.Equal(new[] { Resources.MsgTxtRecoveryNow, "Value must be between 1 and 2000." }, Ui.Messages);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // Auto is stored in CMOS with the last count, and comm.ini records it as Mode=2.
                Assert.Equal(QuerySetting.MxsrRecoveryMode.Auto, QuerySetting.GetRecoveryMode());
                Assert.Equal(4u, QuerySetting.GetBootFailCount());
                Assert.Contains("Mode=2", sim["D:/home/partimag/comm.ini"]);
            }
        }

        static IEnumerable<object> AutoWithBootFailCount(FormRecovery recovery, string count)
        {
            Ui.Get<RadioButton>(recovery, "radioButtonAuto").Checked = true;
            Ui.Get<TextBox>(recovery, "textBoxBootFailCount").Text = count;
            return Start(recovery, DialogResult.Yes);
        }

        [Fact]
        public void NoneSavesWithoutAskingAndOtherModesNeedAnImage()
        {
            using (Sim sim = new Sim())
            {
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // With no images, Manual shows MsgTxtNoRecoveryImage. The script waits for that
                // one message and then closes the form.
                Show(recovery => Start(recovery).Concat(Ui.Until(() => Ui.Messages.Count == 1)).Concat(Close(recovery)));
                Assert.Equal(Resources.MsgTxtNoRecoveryImage, Ui.Messages.First());

                Show(recovery =>
                {
                    // None needs no answers and shows no prompt. The only message is the period
                    // box's validation.
                    Ui.Get<RadioButton>(recovery, "radioButtonNone").Checked = true;
                    return Start(recovery);
                });
                Assert.Equal(new[] { "Value must be between 1 and 2000." }, Ui.Messages);
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // None is still written to CMOS, even though no image exists.
                Assert.Equal(QuerySetting.MxsrRecoveryMode.None, QuerySetting.GetRecoveryMode());
            }
        }
    }
}
