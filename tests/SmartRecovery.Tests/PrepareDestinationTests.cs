/*
 * Covers FormProcessBackup preparing an unallocated USB disk. The disk should get a FAT32 volume
 * that is bootable, has a free drive letter and holds the extracted payload. A missing letter or a
 * bad payload aborts with one message. When this happens from the Backup window in a child
 * process, the program ends and CMOS is left unchanged. The machine is described by tab-separated
 * lines in machine.txt.
 */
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
    public class PrepareDestinationTests
    {
        /// <summary>The sample machine with its USB disk 1 unallocated.</summary>
        static void Unallocated(Sim sim)
        {
            // Drops every line naming Disk #1 or the logical disk D: and sets the USB disk's
            // partition count to 0.
            sim["machine.txt"] = string.Join("\n", sim["machine.txt"].Split('\n').Where(l => !l.Contains("Disk #1") && !l.Contains("DeviceID=D:")))
                .Replace("Model=USB Flash Disk\tPartitions=1", "Model=USB Flash Disk\tPartitions=0");
        }

        static void EveryLetterTaken(Sim sim)
        {
            // Adds D: through Z:, 23 letters, as taken NTFS disks, so no letter is left for the
            // new volume.
            for (char letter = 'D'; letter <= 'Z'; letter++)
                sim["machine.txt"] += "\nWin32_LogicalDisk\tDeviceID=" + letter + ":\tDriveType=3\tFileSystem=NTFS\tFreeSpace=1\tSize=1";
        }

        /// <summary>FormProcessBackup as FormBackup sets it up for an unallocated disk.</summary>
        static DialogResult Prepare(out string volume)
        {
            var disks = new LinkedList<DiskInfo>();
            Util.GetDiskInfo(ref disks);
            FormProcessBackup prepare = new FormProcessBackup();
            prepare.SetSourceFile("./ClonezillaFile.zip");
            prepare.SetPartinfo(new PartitionInfo { index = 0xFFFFFFFF });
            // The last disk listed is the USB disk that Unallocated emptied.
            prepare.SetDiskinfo(disks.Last());
            DialogResult result = DialogResult.None;
            // The result is captured inside the lambda because ShowDialog returns it only when the
            // form has closed.
            Ui.Run(() => result = prepare.ShowDialog());
            volume = prepare.GetDiskVolume();
            return result;
        }

        [Fact]
        public void AnUnallocatedDiskBecomesABootableFatVolumeWithThePayload()
        {
            using (Sim sim = new Sim())
            {
                Unallocated(sim);
                string volume;

                Assert.Equal(DialogResult.OK, Prepare(out volume));

                Assert.Empty(Ui.Messages);
                // The volume gets the first free letter, D:, and lands on partition 0 of disk 1.
                // That partition is marked bootable.
                Assert.Equal("D:", volume);
                var logical = new LinkedList<LogicalDiskInfo>();
                var parts = new LinkedList<PartitionInfo>();
                Util.GetLogicalInfo(ref logical);
                Util.GetPartitionInfo(ref parts);
                Assert.Equal("FAT32", logical.Single(l => l.deviceID == "D:").fileSystem);
                Assert.Equal("Disk #1, Partition #0", Util.LogicalDiskToPartition("D:"));
                Assert.True(parts.Single(p => p.diskIndex == 1).bootable);
                Assert.True(Directory.Exists("D:/home/partimag"));
                Assert.True(File.Exists("D:/utils/win32/syslinux.exe"));
                Assert.True(File.Exists("D:/ldlinux.sys"));
            }
        }

        [Fact]
        public void NoFreeDriveLetterAborts()
        {
            using (Sim sim = new Sim())
            {
                Unallocated(sim);
                EveryLetterTaken(sim);
                string volume;

                Assert.Equal(DialogResult.Abort, Prepare(out volume));
                // The message key appears as it stands, not as translated text.
                Assert.Equal(new[] { "OutOfVolumeName" }, Ui.Messages);
            }
        }

        [Fact]
        public void ABrokenPayloadAborts()
        {
            using (Sim sim = new Sim())
            {
                Unallocated(sim);
                // A payload that is not a zip aborts with exactly one message, and no boot file is
                // written.
                sim["ClonezillaFile.zip"] = "not a zip";
                string volume;

                Assert.Equal(DialogResult.Abort, Prepare(out volume));
                Assert.Single(Ui.Messages);
                Assert.False(File.Exists("D:/ldlinux.sys"));
            }
        }

        [Fact]
        public void AFailedPrepareFromBackupEndsTheProgram()
        {
            using (Sim sim = new Sim(inBin: true))
            {
                Unallocated(sim);
                EveryLetterTaken(sim);
                byte[] cmos = File.ReadAllBytes("cmos.bin");

                // The child starts from the main window's Backup button and runs
                // BackupOntoTheUnallocatedDisk there. Its console output is returned.
                string output = Child.Run(typeof(PrepareDestinationTests), nameof(BackupOntoTheUnallocatedDisk), "buttonBackup");

                // The output must end right after OutOfVolumeName, so nothing runs after the
                // failed prepare.
                Assert.EndsWith(string.Join(Environment.NewLine, Resources.MsgTxtRequiredFormat, Resources.MsgTxtStartBackup, "OutOfVolumeName", ""), output);
                // The CMOS bytes are compared whole to show that nothing was written.
                Assert.Equal(cmos, File.ReadAllBytes("cmos.bin"));
            }
        }

        /// <summary>In the Child: Backup, once it lists, onto the last destination, formatted.</summary>
        static IEnumerable<object> BackupOntoTheUnallocatedDisk()
        {
            foreach (object step in Child.Listed("FormBackup"))
                yield return step;
            ComboBox destination = Ui.Get<ComboBox>(Ui.Open("FormBackup"), "comboBoxDestination");
            // The last destination is the unallocated disk. Two Yes answers are given, for the
            // format prompt and the start prompt shown above.
            destination.SelectedIndex = destination.Items.Count - 1;
            Ui.Answer(DialogResult.Yes, DialogResult.Yes);
            Ui.Click(Ui.Open("FormBackup"), "buttonBackup");
        }
    }
}
