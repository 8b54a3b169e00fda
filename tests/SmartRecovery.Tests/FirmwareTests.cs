/*
 * Checks how QuerySetting reads and writes the firmware settings block, the comm.ini and image
 * files, the watchdog port and the disk listing. The query must run before any getter, and it
 * returns an error code for the block's state. Setters only change the values held in memory.
 * WriteSettingToCmos stores them, and a fresh query reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using selsaRix;
using Xunit;

namespace SmartRecovery.Tests
{
    public class FirmwareTests
    {
        [Fact]
        public void TheBlockQueryReportsEachStartError()
        {
            using (Sim sim = new Sim())
            {
                // The Sim's default block passes the query and holds Manual mode.
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                Assert.Equal(QuerySetting.MxsrRecoveryMode.Manual, QuerySetting.GetRecoveryMode());

                byte[] cmos = File.ReadAllBytes("cmos.bin");
                // Raising the byte at offset 15 by one is enough to make the query report
                // ChecksumError.
                cmos[0xE8 + 15]++;
                File.WriteAllBytes("cmos.bin", cmos);
                Assert.Equal(QuerySetting.MxsrErrorCode.ChecksumError, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());

                // A block marked '#' instead of '*' is reported as NotSupport.
                sim.Block(0xE8, (byte)'#', 3);
                Assert.Equal(QuerySetting.MxsrErrorCode.NotSupport, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());

                // A block elsewhere, named for this model in bioscmos.ini.
                sim.Block(0x40, (byte)'*', 2, 0, 0, 0, 4);
                // A section named after the model moves the block start to 0x40. The value is read
                // as hex, matching the Block call above. That block holds mode 2, which reads back
                // as Auto, and a 4 that comes back as the boot-fail timeout.
                sim["bioscmos.ini"] = "[SR-100]\nMXSR_REG_START_ADDR=40\n";
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                Assert.Equal(QuerySetting.MxsrRecoveryMode.Auto, QuerySetting.GetRecoveryMode());
                Assert.Equal(4u, QuerySetting.GetBootFailTimeout());

                // A value that is not hex gives ParameterError. A section for another model is
                // ignored, so the query falls back to 0xE8, where the '#' marker still gives
                // NotSupport.
                sim["bioscmos.ini"] = "[SR-100]\nWDG_ADDR=XY\n";
                Assert.Equal(QuerySetting.MxsrErrorCode.ParameterError, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                sim["bioscmos.ini"] = "[OTHER]\nWDG_ADDR=XY\n";
                Assert.Equal(QuerySetting.MxsrErrorCode.NotSupport, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
            }
        }

        [Fact]
        public void SettingsWrittenToCmosComeBackWithAValidChecksum()
        {
            using (new Sim())
            {
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // Out-of-range values are clamped when set: the count goes from 9 to 5, the
                // timeout from 11 to 10 and the retries from 0 to 1.
                QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.Auto);
                QuerySetting.SetBootFailCount(9);
                QuerySetting.SetBootFailTimeout(11);
                QuerySetting.SetRecoveryRetryTimes(0);
                // Each disk packs bus << 3 | device and port << 4 | partition. The OS disk (2, 1,
                // 0, 1) gives 0x11 and 0x01. The clone disk (3, 4, 5, 2) gives 0x1C and 0x52.
                QuerySetting.SetDisk(false, 2, 1, 0, 1);
                QuerySetting.SetDisk(true, 3, 4, 5, 2);
                // Writing with true stores command 1. Writing with false later stores 0, and a
                // count of 0 reads back as 1.
                QuerySetting.WriteSettingToCmos(true);

                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                Assert.Equal(QuerySetting.MxsrRecoveryMode.Auto, QuerySetting.GetRecoveryMode());
                Assert.Equal(new uint[] { 5, 10, 1 }, new[] { QuerySetting.GetBootFailCount(), QuerySetting.GetBootFailTimeout(), QuerySetting.GetRecoveryRetryTimes() });
                Assert.Equal(new uint[] { 0x11, 0x01, 0x1C, 0x52, 1 }, new[] { QuerySetting.GetOsBusDev(), QuerySetting.GetOsPortPart(),
                    QuerySetting.GetCloneBusDev(), QuerySetting.GetClonePortPart(), QuerySetting.GetCommand() });

                QuerySetting.SetBootFailCount(0);
                QuerySetting.WriteSettingToCmos(false);
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                Assert.Equal(new uint[] { 1, 0 }, new[] { QuerySetting.GetBootFailCount(), QuerySetting.GetCommand() });
            }
        }

        [Fact]
        public void CommIniAndImageFilesRoundTrip()
        {
            using (Sim sim = new Sim())
            {
                var restore = new QuerySetting.RestorePara();
                var backup = new QuerySetting.BackupPara();
                // Both reads fail while the partimag folder on D: does not exist.
                Assert.False(QuerySetting.ReadRestorePara(ref restore, "D:"));
                Assert.False(QuerySetting.ReadBackupPara(ref backup, "D:"));

                // The folder must exist before either write can succeed.
                Directory.CreateDirectory("D:/home/partimag");
                restore = new QuerySetting.RestorePara { result = "", beep = "1", mode = "3", osBusDevFun = "0", osPortPartition = "1", buildId = "7", period = "30", nextDate = "2027/1/1" };
                backup = new QuerySetting.BackupPara { result = "0", buildId = "7_1", byDisk = "1", sourcePart = "1,2" };
                Assert.True(QuerySetting.WriteRestorePara(ref restore, "D:"));
                Assert.True(QuerySetting.WriteBackupPara(ref backup, "D:"));
                // Both sections go into the same comm.ini file.
                Assert.Contains("[Backup]", sim["D:/home/partimag/comm.ini"]);

                var restoreRead = new QuerySetting.RestorePara();
                var backupRead = new QuerySetting.BackupPara();
                Assert.True(QuerySetting.ReadRestorePara(ref restoreRead, "D:"));
                Assert.True(QuerySetting.ReadBackupPara(ref backupRead, "D:"));
                // Whole-struct equality checks that every field survives the round trip.
                Assert.Equal(restore, restoreRead);
                Assert.Equal(backup, backupRead);

                var image = new QuerySetting.ImagePara { model = "SR-100", buildId = "7", imageDescription = "first image" };
                Assert.True(QuerySetting.WriteImagePara(ref image, "D:"));
                // The .ini is replaced after the write, yet the description is still read back, so
                // it is kept apart from the .ini file.
                sim["D:/home/partimag/SR-100_7.ini"] = "[ImageInfo]\nModelName=SR-100\nBuildid=7\nImageChecksum=abc\nOS_BusDevFun=0\nOS_PortPartition=1\n";
                var read = new QuerySetting.ImagePara { model = "SR-100", buildId = "7" };
                Assert.True(QuerySetting.ReadImagePara(ref read, "D:"));
                Assert.Equal(new[] { "SR-100", "7", "abc", "0", "1", "first image" },
                    new[] { read.model, read.buildId, read.imageCheckSum, read.osBusDevFun, read.osPortPartition, read.imageDescription });

                // With no files at all for build 8, the read still succeeds and leaves the
                // description empty.
                var noText = new QuerySetting.ImagePara { model = "SR-100", buildId = "8" };
                Assert.True(QuerySetting.ReadImagePara(ref noText, "D:"));
                Assert.Equal("", noText.imageDescription);
            }
        }

        /// <summary>
        /// Reads a single byte from I/O port 0xB2 through an unmanaged buffer. The buffer is freed
        /// after the byte has been copied out.
        /// </summary>
        internal static byte WatchdogPort()
        {
            IntPtr buffer = Marshal.AllocHGlobal(1);
            MxGeneralIo.mxGetIoData(IntPtr.Zero, 0xB2, buffer, 1);
            byte value = Marshal.ReadByte(buffer);
            Marshal.FreeHGlobal(buffer);
            return value;
        }

        [Fact]
        public void TheWatchdogGoesToManualOnlyInTheModesNamed()
        {
            using (new Sim())
            {
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                // After a trigger, None and Plugin leave the port at 0, while Auto and Manual
                // write 0x79.
                var expected = new Dictionary<QuerySetting.MxsrRecoveryMode, byte> { { QuerySetting.MxsrRecoveryMode.None, 0 },
                    { QuerySetting.MxsrRecoveryMode.Plugin, 0 }, { QuerySetting.MxsrRecoveryMode.Auto, 0x79 }, { QuerySetting.MxsrRecoveryMode.Manual, 0x79 } };
                foreach (var mode in expected)
                {
                    // Resetting the port before each mode keeps one pass's value from reaching the
                    // next pass.
                    MxGeneralIo.mxSetIoData(IntPtr.Zero, 0xB2, 0, 1);
                    QuerySetting.SetRecoveryMode(mode.Key);
                    QuerySetting.TrigSmartRecovery(true);
                    Assert.Equal(mode.Value, WatchdogPort());
                }

                // Triggering with false also writes 0x79. The mode still set at this point is the
                // last one from the loop.
                MxGeneralIo.mxSetIoData(IntPtr.Zero, 0xB2, 0, 1);
                QuerySetting.TrigSmartRecovery(false);
                Assert.Equal(0x79, WatchdogPort());
            }
        }

        [Fact]
        public void DiskInterfacesAreListedWithTheirLocation()
        {
            using (new Sim())
            {
                var devices = new LinkedList<UsbDevInfo>();
                Util.GetsScsiPnPDeviceId(ref devices);

                // Disks on both the SCSI and the USBSTOR interfaces are listed, in this order. The
                // last one's location gives its bus, target and LUN.
                Assert.Equal(new[] { @"SCSI\DISK&VEN_ATA\4&1&0&000000", @"USBSTOR\DISK&VEN_USB&PROD_FLASH\7&2&0" }, devices.Select(d => d.deviceInstanceId));
                Assert.Equal("Bus Number 1, Target Id 2, LUN 0", devices.Last().locationInformation);
            }
        }
    }
}
