/*
 * Queries the local machine through WMI and SetupAPI and copies the results into small value
 * types: disk, partition and logical-disk lists, the computer model, SCSI addresses, and instance
 * IDs with location strings for present devices of two interface classes. Each list method clears
 * the caller's LinkedList and refills it. The association helpers map a key on one side of a WMI
 * association class to the key on the other side by parsing its reference strings. Shutdown calls
 * Win32Shutdown on each operating-system instance. Two helpers format byte counts and filter
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;

namespace selsaRix
{
    /// <summary>
    /// One device's instance ID and location string; GetsScsiPnPDeviceId fills it for
    /// disk-interface devices as well as USB ones.
    /// </summary>
    public class UsbDevInfo
    {
        public string deviceInstanceId;
        public string locationInformation;
    }

    public static class ByteArrayEx
    {
        /// <summary>
        /// Copies the bytes into unmanaged memory and reads them back with PtrToStringAuto, which
        /// on Windows takes UTF-16 up to the first null character. Null or empty input gives "".
        /// </summary>
        public static string ToStrAuto(this byte[] bytes)
        {
            string result = "";

            if (bytes == null || bytes.Length == 0)
                return result;

            IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);

            try
            {
                Marshal.Copy(bytes, 0, ptr, bytes.Length);
                result = Marshal.PtrToStringAuto(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return result;
        }
    }

    public class Util
    {
        public static void Dispose()
        {
        }

        /// <summary>
        /// Fills the Win32Shutdown parameters once and passes the same object to InvokeMethod for
        /// every Win32_OperatingSystem instance. EnablePrivileges is set on the class scope before
        /// the parameters are read and the instances are enumerated.
        /// </summary>
        public static void Shutdown()
        {
            ManagementClass mcWin32 = new ManagementClass("Win32_OperatingSystem");
            mcWin32.Get();
            // You can't shutdown without security privileges
            mcWin32.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject mboShutdownParams = mcWin32.GetMethodParameters("Win32Shutdown");

            mboShutdownParams["Flags"] = "2";
            mboShutdownParams["Reserved"] = "0";
            foreach (ManagementObject manObj in mcWin32.GetInstances())
                manObj.InvokeMethod("Win32Shutdown", mboShutdownParams, null);
        }

        /// <summary>
        /// Keeps the Model of the last Win32_ComputerSystem instance enumerated, or "" when there
        /// is none. A null Model throws NullReferenceException.
        /// </summary>
        public static string GetModelName()
        {
            string result = "";

            using (ManagementClass cls = new ManagementClass("Win32_ComputerSystem"))
            {
                ManagementObjectCollection instances = cls.GetInstances();

                foreach (ManagementObject queryObj in instances)
                    result = queryObj["Model"].ToString();
            }

            return result;
        }

        /// <summary>
        /// True once any instance's property key, converted to a string, equals searchkey exactly;
        /// the comparison is ordinal and case-sensitive. The loop stops at the first match. Each
        /// non-matching value is printed, and instances where the property is null are skipped.
        /// </summary>
        public static bool SearchKey(string wmi, string key, string searchkey)
        {
            var result = false;

            using (var cls = new ManagementClass(wmi))
            {
                var instances = cls.GetInstances();

                foreach (ManagementObject mo in instances)
                {
                    if (mo[key] != null)
                    {
                        if (mo[key].ToString() == searchkey)
                        {
                            result = true;
                            break;
                        }
                        else
                        {
                            Console.WriteLine("mo[key]="+mo[key].ToString());
                        }
                    }
                    mo.Dispose();
                }

                instances.Dispose();
                cls.Dispose();
            }

            return result;
        }

        /// <summary>
        /// diskInfo is one struct reused across passes. Every field is assigned each pass, and
        /// AddLast stores a copy, so list entries never share state. A null DeviceID, PNPDeviceID,
        /// Index, InterfaceType, Model or Partitions throws from ToString.
        /// </summary>
        public static void GetDiskInfo(ref LinkedList<DiskInfo> linklist)
        {
            DiskInfo diskInfo;

            linklist.Clear();

            using (var cls = new ManagementClass("Win32_DiskDrive"))
            {
                var instances = cls.GetInstances();

                foreach (ManagementObject mo in instances)
                {
                    diskInfo.deviceID = mo["DeviceID"].ToString();
                    diskInfo.pnpDeviceID = mo["PNPDeviceID"].ToString();
                    // TryParse sets the field to 0 when the text doesn't parse.
                    UInt32.TryParse(mo["Index"].ToString(), out diskInfo.index);
                    diskInfo.interfaceType = mo["InterfaceType"].ToString();
                    diskInfo.model = mo["Model"].ToString();
                    UInt32.TryParse(mo["Partitions"].ToString(), out diskInfo.partitions);
                    // A GPT disk has no Signature and a reader without media no Size: they read
                    // as "" and 0.
                    UInt64.TryParse(Convert.ToString(mo["Size"]), out diskInfo.size);
                    diskInfo.signature = Convert.ToString(mo["Signature"]);

                    mo.Dispose();
                    linklist.AddLast(diskInfo);
                }
                instances.Dispose();
                cls.Dispose();
            }
        }

        /// <summary>
        /// Same reuse-and-copy pattern as GetDiskInfo, with all five fields assigned on each pass
        /// before AddLast.
        /// </summary>
        public static void GetPartitionInfo(ref LinkedList<PartitionInfo> linklist)
        {
            PartitionInfo partitionInfo;

            linklist.Clear();

            using (var cls = new ManagementClass("Win32_DiskPartition"))
            {
                var instances = cls.GetInstances();

                foreach (ManagementObject mo in instances)
                {
                    partitionInfo.deviceID = mo["DeviceID"].ToString();
                    UInt32.TryParse(mo["Index"].ToString(), out partitionInfo.index);
                    UInt32.TryParse(mo["DiskIndex"].ToString(), out partitionInfo.diskIndex);

                    // bootable is true only when both Bootable and BootPartition read "True". A
                    // null property throws inside the try, and the catch records false.
                    try
                    {
                        if ((mo["Bootable"].ToString() == "True") && (mo["BootPartition"].ToString() == "True"))
                            partitionInfo.bootable = true;
                        else
                            partitionInfo.bootable = false;
                    }
                    catch
                    {
                        partitionInfo.bootable = false;
                    }
                    // Unlike Bootable, a null Size is not caught, so it ends the method with the
                    // list partly filled.
                    UInt64.TryParse(mo["Size"].ToString(), out partitionInfo.size);

                    mo.Dispose();
                    linklist.AddLast(partitionInfo);
                }
                instances.Dispose();
                cls.Dispose();
            }
        }

        public static void GetLogicalInfo(ref LinkedList<LogicalDiskInfo> linklist)
        {
            linklist.Clear();

            using (var cls = new ManagementClass("Win32_LogicalDisk"))
            {
                var instances = cls.GetInstances();

                foreach (ManagementObject mo in instances)
                {
                    // A new struct each pass, so fields this loop doesn't set keep their defaults.
                    LogicalDiskInfo logicalDiskInfo = new LogicalDiskInfo();

                    // Only DriveType values "3" and "2" are kept. Other instances are disposed and
                    // skipped before any field is read.
                    if (mo["DriveType"].ToString() != "3" && mo["DriveType"].ToString() != "2")
                    {
                        mo.Dispose();
                        continue;
                    }

                    logicalDiskInfo.deviceID = mo["DeviceID"].ToString();
                    UInt32.TryParse(mo["DriveType"].ToString(), out logicalDiskInfo.driveType);

                    // Null FileSystem, FreeSpace and Size become "Unknown", 0 and 0 instead of
                    // throwing.
                    if (mo["FileSystem"] != null)
                        logicalDiskInfo.fileSystem = mo["FileSystem"].ToString();
                    else
                        logicalDiskInfo.fileSystem = "Unknown";

                    if (mo["FreeSpace"] != null)
                        UInt64.TryParse(mo["FreeSpace"].ToString(), out logicalDiskInfo.freeSpace);
                    else
                        logicalDiskInfo.freeSpace = 0;

                    if (mo["Size"] != null)
                        UInt64.TryParse(mo["Size"].ToString(), out logicalDiskInfo.size);
                    else
                        logicalDiskInfo.size = 0;

                    mo.Dispose();

                    linklist.AddLast(logicalDiskInfo);
                }
            }
        }

        /// <summary>
        /// Association instances hold reference paths such as ...Win32_LogicalDisk.DeviceID="C:".
        /// Splitting on '=' and trimming quotes from part [1] gives C:. When dependent is true,
        /// depstr is matched against Dependent and the Antecedent key is returned; when it is
        /// false, the sides are swapped. The first match wins, and "" means none. An instance that
        /// throws, for example one with a null side, is skipped by the empty catch. A key that
        /// itself contains '=' is cut at that character.
        /// </summary>
        private static string WmiDependentSearch(bool dependent,string cmd, string depstr)
        {
            string result = "";

            using (var cls = new ManagementClass(cmd))
            {
                var instances = cls.GetInstances();
                foreach (ManagementObject mo in instances)
                {
                    string[] dep;
                    try
                    {
                        if (dependent == true)
                            dep = mo["Dependent"].ToString().Split('=');
                        else
                            dep = mo["Antecedent"].ToString().Split('=');

                        if (depstr == dep[1].Trim('"'))
                        {
                            if (dependent == true)
                            {
                                dep = mo["Antecedent"].ToString().Split('=');
                            }
                            else
                            {
                                dep = mo["Dependent"].ToString().Split('=');
                            }
                            result = dep[1].Trim('"');
                            break;
                        }
                    }catch
                    { }
                    mo.Dispose();
                }
                instances.Dispose();
                cls.Dispose();
            }

            return result;
        }

        /// <summary>
        /// The SCSI address of the Win32_DiskDrive instance whose DeviceID is disk.deviceID. The
        /// arguments keep their values when no instance matches.
        /// </summary>
        public static void GetDiskControllerBus(DiskInfo disk, ref byte port, ref byte bus, ref byte targetId, ref byte lun)
        {
            // Every instance is checked, so if several DeviceIDs match, the last one's values
            // stand. On a match, a value that fails Byte.TryParse, such as one above 255, sets
            // that argument to 0.
            using (var cls = new ManagementClass("Win32_DiskDrive"))
            {
                var instances = cls.GetInstances();

                foreach (ManagementObject mo in instances)
                {
                    if (mo["DeviceID"] != null && mo["DeviceID"].ToString() == disk.deviceID)
                    {
                        Byte.TryParse(mo["SCSIPort"].ToString(), out port);
                        Byte.TryParse(mo["SCSIBus"].ToString(), out bus);
                        Byte.TryParse(mo["SCSITargetId"].ToString(), out targetId);
                        Byte.TryParse(mo["SCSILogicalUnit"].ToString(), out lun);
                    }
                    mo.Dispose();
                }
                instances.Dispose();
                cls.Dispose();
            }
        }

        public static string LogicalDiskToPartition(string searchkey)
        {
            // Matches searchkey against the Dependent side of Win32_LogicalDiskToPartition and
            // returns the Antecedent side's key.
            return WmiDependentSearch(true, "Win32_LogicalDiskToPartition", searchkey);
        }

        public static string PartitionToLogicalDisk(string searchkey)
        {
            // Matches searchkey against the Antecedent side and returns the Dependent side's key.
            return WmiDependentSearch(false, "Win32_LogicalDiskToPartition", searchkey);
        }

        public static string DiskDriveToPartition(string searchkey)
        {
            // Matches searchkey against the Dependent side of Win32_DiskDriveToDiskPartition and
            // returns the Antecedent side's key.
            return WmiDependentSearch(true, "Win32_DiskDriveToDiskPartition", searchkey);
        }

        public static void GetUsbPnPDeviceId(ref LinkedList<UsbDevInfo> linklist)
        {
            // GUID_DEVINTERFACE_USB_DEVICE (A5DCBF10-6530-11D2-901F-00C04FB951ED) is the generic USB device interface. This interface is registered by the USB bus driver for all USB devices that are connected to the system.
            Guid gUsbGuid = new Guid(0xA5DCBF10, 0x6530, 0x11D2, 0x90, 0x1F, 0x00, 0xC0, 0x4F, 0xB9, 0x51, 0xED);

            int Options = Win32DeviceMgmt.DIGCF_DEVICEINTERFACE | Win32DeviceMgmt.DIGCF_PRESENT;
            IntPtr DeviceInfoSet = IntPtr.Zero;

            try
            {
                DeviceInfoSet = Win32DeviceMgmt.SetupDiGetClassDevs(ref gUsbGuid, IntPtr.Zero, IntPtr.Zero, Options);

                // A zero handle returns before Clear, so the caller's list keeps its old contents;
                // the finally block still runs.
                if (DeviceInfoSet == IntPtr.Zero) return;

                linklist.Clear();

                // Index-based walk that ends only on ERROR_NO_MORE_ITEMS. An index failing for any
                // other reason is skipped.
                for(int i=0;;i++)
                {
                    Win32DeviceMgmt.SP_DEVINFO_DATA dia = new Win32DeviceMgmt.SP_DEVINFO_DATA();
                    // cbSize must hold the struct's marshaled size before each
                    // SetupDiEnumDeviceInfo call, so each index gets a fresh, sized struct.
                    dia.cbSize = Marshal.SizeOf(dia);

                    int result = Win32DeviceMgmt.SetupDiEnumDeviceInfo(DeviceInfoSet, i, ref dia);
                    if (result == 0)
                    {
                        if (Win32DeviceMgmt.GetLastError() == Win32DeviceMgmt.ERROR_NO_MORE_ITEMS) break;
                        continue;
                    }

                    UsbDevInfo devInfo = new UsbDevInfo();

                    // A device without a location property gets "", through the empty array
                    // GetDeviceProperty returns when its second call fails.
                    devInfo.locationInformation = GetDevicePropertyString(DeviceInfoSet, dia, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_LOCATION_INFORMATION);
                    devInfo.deviceInstanceId = GetDeviceInstanceId(DeviceInfoSet, dia);

                    linklist.AddLast(devInfo);
                }
            }
            finally
            {
                Win32DeviceMgmt.SetupDiDestroyDeviceInfoList(DeviceInfoSet);
            }
        }

        /// <summary>
        /// Two-call pattern: the first call passes a zero-length buffer only to learn the required
        /// size in deviceInstanceIdSize. The second call fills a buffer of that capacity. The
        /// result is "" unless the second call returns 1.
        /// </summary>
        private static string GetDeviceInstanceId(IntPtr DeviceInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData)
        {
            StringBuilder sbDeviceInstanceId = new StringBuilder(0);
            Int32 deviceInstanceIdSize = 0;
            Int32 success = Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, sbDeviceInstanceId, 0, ref deviceInstanceIdSize);

            sbDeviceInstanceId = new StringBuilder(deviceInstanceIdSize);

            success = Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, sbDeviceInstanceId, deviceInstanceIdSize, ref deviceInstanceIdSize);
            if (success == 1)
                return sbDeviceInstanceId.ToString();
            else
                return string.Empty;
        }

        private static string GetDevicePropertyString(IntPtr DeviceInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData, SetupDiGetDeviceRegistryPropertyEnum property)
        {
            byte[] data = GetDeviceProperty(DeviceInfoSet, DeviceInfoData, property);
            return data.ToStrAuto();
        }

        /// <summary>
        /// new Guid(byte[]) needs exactly 16 bytes, so the empty array from a failed read throws
        /// ArgumentException.
        /// </summary>
        private static Guid GetDevicePropertyGuid(IntPtr DeviceInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData, SetupDiGetDeviceRegistryPropertyEnum property)
        {
            byte[] data = GetDeviceProperty(DeviceInfoSet, DeviceInfoData, property);

            return new Guid(data);
        }

        /// <summary>
        /// The first call passes a null buffer to get requiredSize; the second reads into an array
        /// of that size. When the property is absent, requiredSize stays 0, the second call fails,
        /// and an empty array is returned.
        /// </summary>
        private static byte[] GetDeviceProperty(IntPtr DeviceInfoSet, Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData, SetupDiGetDeviceRegistryPropertyEnum property)
        {
            uint propertyRegDataType;
            byte[] result = null;

            uint requiredSize = 0;

            uint propertyBufferSize = 0;

            bool success = Win32DeviceMgmt.SetupDiGetDeviceRegistryProperty(DeviceInfoSet, ref DeviceInfoData, (uint)property,
                         out propertyRegDataType, result, propertyBufferSize, out requiredSize);
            result = new byte[requiredSize];
            propertyBufferSize = requiredSize;

            success = Win32DeviceMgmt.SetupDiGetDeviceRegistryProperty(DeviceInfoSet, ref DeviceInfoData, (uint)property,
                         out propertyRegDataType, result, propertyBufferSize, out requiredSize);

            if (success) return result;
            else return new byte[0];
        }

        /// <summary>
        /// Same enumeration as GetUsbPnPDeviceId, but over the interface class in gDiskGuid. A zero
        /// handle likewise leaves the list untouched.
        /// </summary>
        public static void GetsScsiPnPDeviceId(ref LinkedList<UsbDevInfo> linklist)
        {
            Guid gDiskGuid = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");

            int Options = Win32DeviceMgmt.DIGCF_DEVICEINTERFACE | Win32DeviceMgmt.DIGCF_PRESENT;
            IntPtr DeviceInfoSet = IntPtr.Zero;

            try
            {
                DeviceInfoSet = Win32DeviceMgmt.SetupDiGetClassDevs(ref gDiskGuid, IntPtr.Zero, IntPtr.Zero, Options);

                if (DeviceInfoSet == IntPtr.Zero) return;

                linklist.Clear();

                for (int i = 0;; i++)
                {
                    Win32DeviceMgmt.SP_DEVINFO_DATA dia = new Win32DeviceMgmt.SP_DEVINFO_DATA();
                    dia.cbSize = Marshal.SizeOf(dia);

                    int result = Win32DeviceMgmt.SetupDiEnumDeviceInfo(DeviceInfoSet, i, ref dia);
                    if (result == 0)
                    {
                        if (Win32DeviceMgmt.GetLastError() == Win32DeviceMgmt.ERROR_NO_MORE_ITEMS) break;
                        continue;
                    }

                    UsbDevInfo devInfo = new UsbDevInfo();

                    devInfo.locationInformation = GetDevicePropertyString(DeviceInfoSet, dia, SetupDiGetDeviceRegistryPropertyEnum.SPDRP_LOCATION_INFORMATION);
                    devInfo.deviceInstanceId = GetDeviceInstanceId(DeviceInfoSet, dia);

                    linklist.AddLast(devInfo);
                }
            }
            finally
            {
                Win32DeviceMgmt.SetupDiDestroyDeviceInfoList(DeviceInfoSet);
            }
        }

        /// <summary>
        /// Each unit is chosen by a strict greater-than against a power of 1024, and "#.##" drops
        /// trailing zeros. For example, 1536 gives "1.5 KB", exactly 1024 stays "1024 B", and
        /// exactly 1099511627776 gives "1024 GB". Zero and negative sizes fall through to the byte
        /// form.
        /// </summary>
        public static string ConversionSimpleSize(Int64 size)
        {
            string result = "";

            if (size > 1099511627776)
                result = string.Format("{0:#.##} TB", size / 1099511627776.0);
            else if (size > 1073741824)
                result = string.Format("{0:#.##} GB", size / 1073741824.0);
            else if (size > 1048576)
                result = string.Format("{0:#.##} MB", size / 1048576.0);
            else if (size > 1024)
                result = string.Format("{0:#.##} KB", size / 1024.0);
            else
                result = string.Format("{0} B", size);

            return result;
        }

        /// <summary>
        /// Keeps only ASCII digits, ASCII letters, '.' and '_'. For example, "Disk #0, Part-1"
        /// becomes "Disk0Part1", and accented letters are dropped. A null str throws on the
        /// foreach.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c == '.') || (c == '_'))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Value type filled by GetDiskInfo. signature is "" and size is 0 when WMI reports none.
    /// </summary>
    public struct DiskInfo
    {
        public string deviceID;
        public string pnpDeviceID;
        public uint index;
        public string model;
        public uint partitions;
        public string interfaceType;
        public ulong size;
        public string signature;
    }

    /// <summary>
    /// Value type filled by GetLogicalInfo; driveType holds the kept drive type, 2 or 3.
    /// </summary>
    public struct LogicalDiskInfo
    {
        public string deviceID;
        public uint driveType;
        public string fileSystem;
        public ulong freeSpace;
        public ulong size;
        public string volumeName;
    }

    /// <summary>
    /// Value type filled by GetPartitionInfo. diskIndex comes from the partition's DiskIndex
    /// property, and bootable requires both boot flags.
    /// </summary>
    public struct PartitionInfo
    {
        public string deviceID;
        public uint diskIndex;
        public uint index;
        public bool bootable;
        public ulong size;
    }
}
