/*
 * Runs the Util and QuerySetting calls that read disks, partitions, logical drives, model name and
 * address width against a Sim, whose machine.txt text each test may alter or append to. The tests
 * check three things: that lists are built in row order with defaults for missing fields, that
 * association lookups work in both directions, and that a disk's controller address round-trips
 * through QuerySetting's disk setter and getter.
 */
using System.Collections.Generic;
using System.Linq;
using selsaRix;
using Xunit;

namespace SmartRecovery.Tests
{
    public class WmiTests
    {
        [Fact]
        public void DiskPartitionAndLogicalListsReadTheMachine()
        {
            using (Sim sim = new Sim())
            {
                // Changes the Disk #1, Partition #0 row so BootPartition reads False while
                // Bootable stays True. The bootable flags asserted below follow that change.
                sim.Machine("Win32_DiskPartition\tDeviceID=Disk #1, Partition #0\tIndex=0\tDiskIndex=1\tBootable=True\tBootPartition=True",
                    "Win32_DiskPartition\tDeviceID=Disk #1, Partition #0\tIndex=0\tDiskIndex=1\tBootable=True\tBootPartition=False");
                // The appended rows cover edge cases: a partition with an unreadable Size, a CD
                // drive with DriveType 5, a drive with no FileSystem or sizes, and a disk with
                // neither Size nor Signature.
                sim["machine.txt"] += "Win32_DiskPartition\tDeviceID=Disk #1, Partition #1\tIndex=1\tDiskIndex=1\tSize=x\n" +
                    "Win32_LogicalDisk\tDeviceID=E:\tDriveType=5\tFileSystem=CDFS\n" +
                    "Win32_LogicalDisk\tDeviceID=F:\tDriveType=3\n" +
                    "Win32_DiskDrive\tDeviceID=\\\\.\\PHYSICALDRIVE2\tPNPDeviceID=X\tIndex=2\tInterfaceType=USB\tModel=Card Reader\tPartitions=0\n";
                // Each reader fills the list passed by ref, in the order the rows appear.
                var disks = new LinkedList<DiskInfo>();
                var parts = new LinkedList<PartitionInfo>();
                var logical = new LinkedList<LogicalDiskInfo>();

                Util.GetDiskInfo(ref disks);
                Util.GetPartitionInfo(ref parts);
                Util.GetLogicalInfo(ref logical);

                // Index 1 is PHYSICALDRIVE1 and the appended drive comes last. Its missing fields
                // become 0 and an empty string instead of causing a failure.
                DiskInfo usb = disks.ElementAt(1);
                Assert.Equal(3, disks.Count);
                Assert.Equal(0ul, disks.Last().size);
                Assert.Equal("", disks.Last().signature);
                Assert.Equal(@"\\.\PHYSICALDRIVE1", usb.deviceID);
                Assert.Equal(1u, usb.index);
                Assert.Equal("USB", usb.interfaceType);
                Assert.Equal(32017047552ul, usb.size);
                Assert.Equal(new[] { true, false, false }, parts.Select(p => p.bootable));
                Assert.Equal(0ul, parts.Last().size);
                // E: is absent, so the CD drive is left out. F: has no data, yet it is kept with
                // an Unknown file system and zero sizes.
                Assert.Equal(new[] { "C:", "D:", "F:" }, logical.Select(l => l.deviceID));
                Assert.Equal("FAT32", logical.ElementAt(1).fileSystem);
                Assert.Equal(30000000000ul, logical.ElementAt(1).freeSpace);
                Assert.Equal("Unknown", logical.Last().fileSystem);
                Assert.Equal(0ul, logical.Last().size + logical.Last().freeSpace);
            }
        }

        [Fact]
        public void AssociationsAreFollowedBothWays()
        {
            using (new Sim())
            {
                Assert.Equal("Disk #1, Partition #0", Util.LogicalDiskToPartition("D:"));
                Assert.Equal("D:", Util.PartitionToLogicalDisk("Disk #1, Partition #0"));
                // The result keeps the doubled backslashes of the escaped device path.
                Assert.Equal(@"\\\\.\\PHYSICALDRIVE0", Util.DiskDriveToPartition("Disk #0, Partition #0"));
                // Unknown names give an empty string in both directions.
                Assert.Equal("", Util.LogicalDiskToPartition("Z:"));
                Assert.Equal("", Util.PartitionToLogicalDisk("Disk #9, Partition #0"));
            }
        }

        [Fact]
        public void TheDiskAddressGoesThroughCmosAndBack()
        {
            using (new Sim())
            {
                var disks = new LinkedList<DiskInfo>();
                Util.GetDiskInfo(ref disks);
                // Starting every output at 9 shows that each one was actually written.
                byte port = 9, bus = 9, target = 9, lun = 9;
                byte device = 0, function = 0, cmosPort = 0, part = 0;

                Util.GetDiskControllerBus(disks.Last(), ref port, ref bus, ref target, ref lun);
                Assert.Equal(new byte[] { 1, 1, 2, 0 }, new[] { port, bus, target, lun });

                // The parameter query runs first and must report Success before the disk is set
                // and read back.
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                QuerySetting.SetDisk(true, bus, target, lun, 1);
                QuerySetting.GetDisk(true, ref device, ref function, ref cmosPort, ref part);
                // Bus 1, target 2 and LUN 0 come back as device, function and cmosPort. The last
                // SetDisk argument, 1, comes back as part.
                Assert.Equal(new byte[] { 1, 2, 0, 1 }, new[] { device, function, cmosPort, part });
            }
        }

        [Fact]
        public void ModelAndAddressWidthComeFromTheMachine()
        {
            using (Sim sim = new Sim())
            {
                Assert.Equal("SR-100", Util.GetModelName());
                Assert.Equal("64", QuerySetting.Distinguish64or32System());
                // After this edit the same call reports 32, so the width is read from the machine
                // on each call.
                sim.Machine("AddressWidth=64", "AddressWidth=32");
                Assert.Equal("32", QuerySetting.Distinguish64or32System());
            }
        }
    }
}
