/*
 * Keeps the recovery settings in three places: string values under a registry key below
 * HKLM\Software, INI and text files under /home/partimag on a target disk, and a 16-byte block of
 * CMOS bytes reached through MxGeneralIo. The parameter query from BIOS loads the CMOS block into
 * a static array. It also reads the start address and the IO addresses from a per-model INI
 * section. The mode, count, timeout, retry and disk accessors only read or change that cached
 * array, and WriteSettingToCmos stores the changed bytes back with a new checksum. SetBootTime and
 * TrigSmartRecovery also read the array, so the BIOS query must run before any of them, or the
 * array is null. The registry and file methods are separate from the CMOS block and share only a
 * boot-time value cached in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;
using System.Security.Principal;


namespace selsaRix
{
    /// <summary>
    /// All members are static, so the CMOS cache, its start address and the boot time are shared by
    /// every caller in the process.
    /// </summary>
    public class QuerySetting
    {
        #region Export function
        /// <summary>
        /// Win32 profile-string calls used for every INI read and write below; no caller checks
        /// their return values, so a failed write is not reported.
        /// </summary>
        [DllImport("Kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("Kernel32")]
        public static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion

        #region Define variable in windows side
        /// <summary>
        /// Value names under the registry key; both are stored and read as strings.
        /// </summary>
        public const string RegistryKeyServiceReadyTime = "BootTime";
        public const string RegistryKeyLanguage = "Language";
        #endregion
 
        #region Define variable in linux side

        public  const string  cloneZillaFileName = "ClonezillaFile.zip";

        /// <summary>
        /// These paths use forward slashes and are appended directly to whatever drive prefix the
        /// read and write methods receive.
        /// </summary>
        public const string imagePath = "/home/partimag";       
        public const string defaultIniFile = @"comm.ini";
        public const string paraFullPath = "/home/partimag/comm.ini";
        private const string biosSettingFile = "./bioscmos.ini";

        /// <summary>
        /// Section and key names for comm.ini and the per-image INI; Buildid, OS_BusDevFun and
        /// OS_PortPartition are reused across sections.
        /// </summary>
        public const string sectionImageInfo = "ImageInfo";
        public const string sectionRestore = "Restore";
        public const string sectionBackup = "Backup";
        public const string keyResult = "Result";
        public const string keyBeep = "Beep";
        public const string keyMode = "Mode";
        public const string keyBuildId = "Buildid";
        public const string keyByDisk = "ByDisk";
        public const string keySourcePart = "SourcePart";
        public const string keyOsBusDevFun = "OS_BusDevFun";
        public const string keyOsPortPart = "OS_PortPartition";
        public const string keyPeriod = "Period";
        public const string keyNextDate = "NextDate";

        public const string keyModelname = "ModelName";
        public const string keyCheckSum = "ImageChecksum";
        #endregion

        #region Define variable which will save IO address and WDT address

        /// <summary>
        /// Key names looked up in the model's section of bioscmos.ini; each value found is parsed
        /// as hexadecimal.
        /// </summary>
        private const string ioIndexAddr = "IO_INDEX_ADDR";
        private const string ioDataAddr = "IO_DATA_ADDR";
        private const string wdgAddr = "WDG_ADDR";
        private const string wdgClr = "WDG_CLR_CMD";
        private const string wdgManualMode = "WDG_MANUAL_CMD";
        private const string startAddr = "MXSR_REG_START_ADDR";

        /// <summary>
        /// Hex text used when the section or key is missing, so "E8" parses to 0xE8 as the block
        /// start address.
        /// </summary>
        private const string ioIndexAddrDefault = "72";
        private const string ioDataAddrDefault = "73";
        private const string wdgAddrDefault = "B2";
        private const string wdgClrDefault = "78";
        private const string wdgManualModeDefault = "79";
        private const string startAddrDefault = "E8";
        #endregion
        #region Define relative macro
        /// <summary>
        /// Byte offsets within the CMOS block, added to the start address on each access. MaxCount
        /// sizes the cached array. The checksum byte is the last one and holds the low 8 bits of
        /// the sum of offsets 0 to 14. SetBootTime decodes the boot hour, minute and second bytes
        /// as BCD.
        /// </summary>
        private enum SelmeriaSrCmos
        {
            mark = 0,
            plugin = 1,
            bootHour = 2,
            bootMinute = 3,
            bootSecond = 4,
            bootFailTimeout = 5,
            bootFailCount = 6,
            recoveryRetryTimes = 7,
            osBusDevFun = 8,
            osPortPartition = 9,
            cloneBusDevFun = 10,
            clonePortPartition = 11,
            command = 12,
            reserved1 = 13,
            reserved2 = 14,
            checksum = 15,
            MaxCount = 16
        };
        /// <summary>
        /// Returned by the BIOS query as single values; although marked Flags, the codes are
        /// compared as whole values and never combined.
        /// </summary>
        [Flags]
        public enum MxsrErrorCode : uint
        {
            Success = 0x0,
            NotSupport = 0x1,
            ChecksumError = 0x2,
            ParameterError = 0x3
        };
        /// <summary>
        /// Stored in the plugin byte. Manual equals Plugin | Auto bitwise, but every switch on this
        /// type matches exact values, so no single bit is tested alone.
        /// </summary>
        [Flags]
        public enum MxsrRecoveryMode : uint
        {
            None = 0x0,
            Plugin = 0x1,
            Auto = 0x2,
            Manual = 0x3,
            PluginDefaultPort = 0x81
        };
        #endregion

        #region Define variable in Manual recovery page
        /// <summary>
        /// One string per key of the Restore section in comm.ini; a key missing from the file reads
        /// back as empty.
        /// </summary>
        public struct RestorePara
        {
            public string result;
            public string beep;
            public string mode;
            public string osBusDevFun;
            public string osPortPartition;
            public string buildId;
            public string period;
            public string nextDate;
        };
        #endregion

        #region Define variable in clone used disk
        /// <summary>
        /// One string per key of the Backup section in comm.ini, read and written in the same way
        /// as RestorePara.
        /// </summary>
        public struct BackupPara
        {
            public string result;
            public string buildId;
            public string byDisk;
            public string sourcePart;
        };
        #endregion

        #region Define variable in clone and Customization page in manual recovery
        /// <summary>
        /// Model and buildId are inputs to ReadImagePara, where they name the files, and are then
        /// replaced with the values read; imageDescription comes from a separate .txt file.
        /// </summary>
        public struct ImagePara
        {
            public string model;
            public string buildId;
            public string imageCheckSum;
            public string osBusDevFun;
            public string osPortPartition;
            public string imageDescription;
        }
        #endregion


        /// <summary>
        /// Asks WMI for Win32_Processor.AddressWidth and returns it as text, such as "64". With
        /// several processors the last one wins, and with none the result is empty. Any error is
        /// printed and also gives empty, which the registry methods treat as 32-bit.
        /// </summary>
        static public string Distinguish64or32System()
        {
            try
            {
                string str = string.Empty;
                ConnectionOptions op = new ConnectionOptions();
                ManagementScope scope = new ManagementScope(@"\\localhost", op);
                ObjectQuery query = new ObjectQuery("select AddressWidth from Win32_Processor");
                ManagementObjectSearcher search = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection queryCollection = search.Get();
                foreach (ManagementObject m in queryCollection)
                {
                    str = m["AddressWidth"].ToString();
                }
                return str;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return string.Empty;
            }
        }

        static int bootTime = -1;   //this variable will record the boot time of system. (unit is seconds.)
        
        /// <summary>
        /// This function will help user get the boot time saved in the registry.
        /// If sucess, it will return the saved seconds of boot time.
        /// Otherwise, it will return -1.
        /// </summary>        
        /// <returns></returns> 
        public static int GetBootTime()
        {
            // Only a call that finds bootTime negative touches the registry; once a value is read
            // or SetBootTime runs, later calls return the cached number even if the registry
            // changes.
            if (bootTime < 0)
            {
                // Opening Software writable and using CreateSubKey means even this read creates
                // the key path when it is missing; a null here leaves the result at -1.
                RegistryKey hklm = Registry.LocalMachine.OpenSubKey("Software", true);
                if (hklm != null)
                {
                    RegistryKey key = null;
                    // On a "64" result the path goes explicitly through Wow6432Node; on any other
                    // answer, including empty, the key is placed directly under Software.
                    if (Distinguish64or32System() == "64")
                    {
                        RegistryKey subKey = hklm.CreateSubKey("Wow6432Node");
                        RegistryKey subKey1 = subKey.CreateSubKey("Selmeria");
                        key = subKey1.CreateSubKey("SmartRecovery");
                        subKey1.Close();
                        subKey.Close();
                    }
                    else     //32 bit os
                    {
                        RegistryKey subKey = hklm.CreateSubKey("Selmeria");
                        key = subKey.CreateSubKey("SmartRecovery");
                        subKey.Close();
                    }
                    if (key != null)
                    {
                        try
                        {
                            // A missing value gives null, which Convert.ToInt32 turns into 0. A
                            // non-string or non-numeric value throws and is ignored, so bootTime
                            // stays -1 and the next call tries again.
                            bootTime = Convert.ToInt32((string)key.GetValue(RegistryKeyServiceReadyTime));
                        }
                        catch
                        { }
                        key.Close();
                    }
                    hklm.Close();
                }
            }
            return bootTime;
        }
        /// <summary>
        /// Needs the CMOS block loaded first, because it takes the stored boot hour, minute and
        /// second from the cached array; the result goes both into the static cache and into the
        /// registry.
        /// </summary>
        public static void SetBootTime()
        {
            DateTime now = DateTime.Now;
            UInt16 nowTime;
            int cmosSaveTime = 0;

            nowTime = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.bootHour)];
            // Each byte is BCD, with the high nibble as tens and the low nibble as units, so 0x08,
            // 0x30 and 0x15 give 8*3600 + 30*60 + 15 = 30615 seconds.
            cmosSaveTime += (((nowTime >> 4) * 10) + (nowTime & 0xF)) * 3600;
            nowTime = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.bootMinute)];
            cmosSaveTime += (((nowTime >> 4) * 10) + (nowTime & 0xF)) * 60;
            nowTime = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.bootSecond)];
            cmosSaveTime += ((nowTime >> 4) * 10) + (nowTime & 0xF);

            // bootTime is the time from the CMOS time of day to now, so it is never negative.
            // When the current time is earlier than the stored time, midnight has passed since
            // the boot, and the gap is wrapped past it.
            if (Convert.ToInt32(now.TimeOfDay.TotalSeconds) >= cmosSaveTime)
            {
                // At 09:00:00, which is 32400 s, with that stored time, bootTime is 32400 - 30615
                // = 1785.
                bootTime = Convert.ToInt32(now.TimeOfDay.TotalSeconds) - cmosSaveTime;
            }
            else
            {
                // A stored 23:59:00 (86340 s) and a current 00:01:00 (60 s) give 86400 + 60 -
                // 86340 = 120.
                bootTime = 24 * 3600 + Convert.ToInt32(now.TimeOfDay.TotalSeconds) - cmosSaveTime;
            }

            // Same path choice as GetBootTime, so that method finds the value written here.
            RegistryKey hklm = Registry.LocalMachine.OpenSubKey("Software", true);
            if (hklm != null)
            {
                RegistryKey key = null;
                if (Distinguish64or32System() == "64")
                {
                    RegistryKey subKey = hklm.CreateSubKey("Wow6432Node");
                    RegistryKey subKey1 = subKey.CreateSubKey("Selmeria");
                    key = subKey1.CreateSubKey("SmartRecovery");
                    subKey1.Close();
                    subKey.Close();
                }
                else     //32 bit os
                {
                    RegistryKey subKey = hklm.CreateSubKey("Selmeria");
                    key = subKey.CreateSubKey("SmartRecovery");
                    subKey.Close();
                }
                if (key != null)
                {
                    try
                    {
                        // Saved as a string because GetBootTime casts the value to string before
                        // converting; a failure resets the cache to -1 so the next GetBootTime
                        // rereads the registry.
                        key.SetValue(RegistryKeyServiceReadyTime, bootTime.ToString(), RegistryValueKind.String);
                    }
                    catch
                    {
                        bootTime = -1;
                    }
                    key.Close();
                }
                hklm.Close();
            }

        }

        /// <summary>
        /// Get the language which used at last time.
        /// </summary>
        /// <returns></returns>
        public static string GetLanguage()
        {
            // Returned as empty only when Software cannot be opened.
            string value_str = "";
            RegistryKey key;

            RegistryKey hklm = Registry.LocalMachine.OpenSubKey("Software", true);
            if (hklm != null)
            {
                // Same Wow6432Node choice as the boot-time methods, so language and boot time sit
                // under one key.
                if (Distinguish64or32System() == "64")
                {
                    RegistryKey subKey = hklm.CreateSubKey("Wow6432Node");
                    RegistryKey subKey1 = subKey.CreateSubKey("Selmeria");
                    key = subKey1.CreateSubKey("SmartRecovery");
                    subKey1.Close();
                    subKey.Close();
                }
                else     //32 bit os
                {
                    RegistryKey subKey = hklm.CreateSubKey("Selmeria");
                    key = subKey.CreateSubKey("SmartRecovery");
                    subKey.Close();
                }
                if (key != null)
                {
                    try
                    {
                        // If the key exists but has no Language value, GetValue yields null and
                        // null is returned; a non-string value fails the cast and leaves the empty
                        // string.
                        value_str = (string)key.GetValue(RegistryKeyLanguage);
                    }
                    catch
                    {
                    }
                    key.Close();
                }
                hklm.Close();
            }
            return value_str;
        }
        /// <summary>
        /// Set the language which user choose to register in window.
        /// </summary>
        /// <param name="value"></param>
        public static void SetLanguage(string value)
        {
            RegistryKey key;

            RegistryKey hklm = Registry.LocalMachine.OpenSubKey("Software", true);
            if (hklm != null)
            {
                // Same path choice as GetLanguage, so the value written here is the one read back.
                if (Distinguish64or32System() == "64")
                {
                    RegistryKey subKey = hklm.CreateSubKey("Wow6432Node");
                    RegistryKey subKey1 = subKey.CreateSubKey("Selmeria");
                    key = subKey1.CreateSubKey("SmartRecovery");
                    subKey1.Close();
                    subKey.Close();
                }
                else     //32 bit os
                {
                    RegistryKey subKey = hklm.CreateSubKey("Selmeria");
                    key = subKey.CreateSubKey("SmartRecovery");
                    subKey.Close();
                }
                if (key != null)
                {
                    try
                    {
                        // Any failure here, such as a null value, is swallowed, and the caller
                        // gets no sign of it.
                        key.SetValue(RegistryKeyLanguage, value, RegistryValueKind.String);
                    }
                    catch
                    {
                    }
                    key.Close();
                }
                hklm.Close();
            }
        }

        /// <summary>
        /// Writes each RestorePara field as one key of the Restore section; keys already in the
        /// file that are not listed here are left as they are.
        /// </summary>
        public static bool WriteRestorePara(ref RestorePara para, string targetDisk)
        {
            try
            {
                // targetDisk is prefixed directly. For example, "D:" gives
                // D:/home/partimag/comm.ini. The API return values are not checked, so false comes
                // back only if an exception is thrown.
                string fullPath = targetDisk + paraFullPath;
                WritePrivateProfileString(sectionRestore, keyResult, para.result, fullPath);
                WritePrivateProfileString(sectionRestore, keyBeep, para.beep, fullPath);
                WritePrivateProfileString(sectionRestore, keyMode, para.mode, fullPath);
                WritePrivateProfileString(sectionRestore, keyOsBusDevFun, para.osBusDevFun, fullPath);
                WritePrivateProfileString(sectionRestore, keyOsPortPart, para.osPortPartition, fullPath);
                WritePrivateProfileString(sectionRestore, keyBuildId, para.buildId, fullPath);
                WritePrivateProfileString(sectionRestore, keyPeriod, para.period, fullPath);
                WritePrivateProfileString(sectionRestore, keyNextDate, para.nextDate, fullPath);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Fills para from the Restore section. When the file is missing, it returns false and para
        /// keeps what it held before.
        /// </summary>
        public static bool ReadRestorePara(ref RestorePara para, string targetDisk)
        {
            try
            {
                string fullPath = targetDisk + paraFullPath;

                if (!File.Exists(fullPath))
                    return false;

                // One 256-character buffer is reused for every key, so each value is cut to 255
                // characters, and a missing key reads as the empty default.
                StringBuilder sb = new StringBuilder(256);

                GetPrivateProfileString(sectionRestore, keyResult, "", sb, sb.Capacity, fullPath);
                para.result = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyBeep, "", sb, sb.Capacity, fullPath);
                para.beep = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyMode, "", sb, sb.Capacity, fullPath);
                para.mode = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyOsBusDevFun, "", sb, sb.Capacity, fullPath);
                para.osBusDevFun = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyOsPortPart, "", sb, sb.Capacity, fullPath);
                para.osPortPartition = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyBuildId, "", sb, sb.Capacity, fullPath);
                para.buildId = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyPeriod, "", sb, sb.Capacity, fullPath);
                para.period = sb.ToString();
                GetPrivateProfileString(sectionRestore, keyNextDate, "", sb, sb.Capacity, fullPath);
                para.nextDate = sb.ToString();
                sb.Remove(0, sb.Length);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same pattern as WriteRestorePara, for the four Backup keys in the same comm.ini under
        /// the target disk.
        /// </summary>
        public static bool WriteBackupPara(ref BackupPara para, string targetDisk)
        {
            try
            {
                string fullPath = targetDisk + paraFullPath;

                WritePrivateProfileString(sectionBackup, keyResult, para.result, fullPath);
                WritePrivateProfileString(sectionBackup, keyBuildId, para.buildId, fullPath);
                WritePrivateProfileString(sectionBackup, keyByDisk, para.byDisk, fullPath);
                WritePrivateProfileString(sectionBackup, keySourcePart, para.sourcePart, fullPath);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same pattern as ReadRestorePara: false with para untouched when comm.ini is missing,
        /// otherwise the four Backup keys, each cut to 255 characters.
        /// </summary>
        public static bool ReadBackupPara(ref BackupPara para, string targetDisk)
        {
            try
            {
                string fullPath = targetDisk + paraFullPath;

                if (!File.Exists(fullPath))
                    return false;

                StringBuilder sb = new StringBuilder(256);

                GetPrivateProfileString(sectionBackup, keyResult, "", sb, sb.Capacity, fullPath);
                para.result = sb.ToString();
                GetPrivateProfileString(sectionBackup, keyBuildId, "", sb, sb.Capacity, fullPath);
                para.buildId = sb.ToString();
                GetPrivateProfileString(sectionBackup, keyByDisk, "", sb, sb.Capacity, fullPath);
                para.byDisk = sb.ToString();
                GetPrivateProfileString(sectionBackup, keySourcePart, "", sb, sb.Capacity, fullPath);
                para.sourcePart = sb.ToString();
                sb.Remove(0, sb.Length);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Model and buildId must be set before the call. With targetDisk "E:", model "ABC" and
        /// buildId "7", it reads E:/home/partimag/ABC_7.ini and ABC_7.txt. The INI file's existence
        /// is not checked, so a missing INI still returns true with every INI field, including
        /// model and buildId, set to empty.
        /// </summary>
        public static bool ReadImagePara(ref ImagePara para, string targetDisk)
        {
            try
            {
                StringBuilder sb = new StringBuilder(256);
                string fullPathComm;
                string fullPathText;

                // Both names are built before the INI reads replace model and buildId, so the .txt
                // name uses the input values, not the ones read from the file.
                fullPathComm = targetDisk + imagePath + "/" + para.model + "_" + para.buildId + ".ini";
                fullPathText = targetDisk + imagePath + "/" + para.model + "_" + para.buildId + ".txt";

                GetPrivateProfileString(sectionImageInfo, keyModelname, "", sb, sb.Capacity, fullPathComm);
                para.model = sb.ToString();
                GetPrivateProfileString(sectionImageInfo, keyBuildId, "", sb, sb.Capacity, fullPathComm);
                para.buildId = sb.ToString();
                GetPrivateProfileString(sectionImageInfo, keyCheckSum, "", sb, sb.Capacity, fullPathComm);
                para.imageCheckSum = sb.ToString();
                GetPrivateProfileString(sectionImageInfo, keyOsBusDevFun, "", sb, sb.Capacity, fullPathComm);
                para.osBusDevFun = sb.ToString();
                GetPrivateProfileString(sectionImageInfo, keyOsPortPart, "", sb, sb.Capacity, fullPathComm);
                para.osPortPartition = sb.ToString();
                sb.Remove(0, sb.Length);

               
                    // A missing or unreadable description file gives an empty description without
                    // failing the call.
                    try
                    {
                        para.imageDescription = File.ReadAllText(fullPathText);
                    }
                    catch
                    {
                        para.imageDescription = "";
                    }
                
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only the description is written, to the same model_buildId.txt name that ReadImagePara
        /// reads. An empty description skips the write and leaves any existing file, and a write
        /// error returns false.
        /// </summary>
        public static bool WriteImagePara(ref ImagePara para, string targetDisk)
        {
            try
            {
               
                if (para.imageDescription != "")
                {
                    string fullPathText;

                    fullPathText = targetDisk + imagePath + "/" + para.model + "_" + para.buildId + ".txt";


                    File.WriteAllText(fullPathText, para.imageDescription);
                }
               
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Must run before any CMOS accessor: it sets the MxGeneralIo addresses, the block start
        /// address and a fresh 16-byte cached array. A parse or IO exception at any point returns
        /// ParameterError.
        /// </summary>
        public static MxsrErrorCode QuerySelmeriaSmartRecoveryParameterFromBIOS()
        {
            MxsrErrorCode result = MxsrErrorCode.Success;

            try
            {
                StringBuilder sb = new StringBuilder(256);

                // The model name picks the bioscmos.ini section; when that section or one of its
                // keys is absent, the matching hex default is used instead.
                string modelName = Util.GetModelName();

                GetPrivateProfileString(modelName, ioIndexAddr, ioIndexAddrDefault, sb, sb.Capacity, biosSettingFile);
                // Parsed as base 16, so "B2" becomes 0xB2; non-hex text throws and ends in
                // ParameterError.
                MxGeneralIo.m_index = Convert.ToUInt16(sb.ToString(), 0x10);

                GetPrivateProfileString(modelName, ioDataAddr, ioDataAddrDefault, sb, sb.Capacity, biosSettingFile);
                MxGeneralIo.m_data = Convert.ToUInt16(sb.ToString(), 0x10);

                GetPrivateProfileString(modelName, wdgAddr, wdgAddrDefault, sb, sb.Capacity, biosSettingFile);
                MxGeneralIo.m_wdgIndex = Convert.ToUInt16(sb.ToString(), 0x10);

                GetPrivateProfileString(modelName, wdgClr, wdgClrDefault, sb, sb.Capacity, biosSettingFile);
                MxGeneralIo.m_wdgClear = Convert.ToUInt16(sb.ToString(), 0x10);

                GetPrivateProfileString(modelName, wdgManualMode, wdgManualModeDefault, sb, sb.Capacity, biosSettingFile);
                MxGeneralIo.m_wdgManual = Convert.ToUInt16(sb.ToString(), 0x10);

                GetPrivateProfileString(modelName, startAddr, startAddrDefault, sb, sb.Capacity, biosSettingFile);
                // A start address above 0xFF does not fit a byte, so Convert.ToByte throws here
                // and the result is ParameterError.
                selmeriaSrCmosStartAddr = Convert.ToByte(sb.ToString(), 0x10);

                // Allocating here replaces any earlier cache, so setter changes not yet stored by
                // WriteSettingToCmos are lost on a reload.
                selmeriaSrCmosData = new byte[Convert.ToUInt32(SelmeriaSrCmos.MaxCount)];
                sb.Remove(0, sb.Length);
                
                MxGeneralIo.Open();

                uint checksumByMXSR = 0;

                // Reads offsets 0 to 14 and sums them as the checksum base; Count() - 1 leaves out
                // the checksum byte itself.
                for (uint i = 0; i < selmeriaSrCmosData.Count() - 1; i++)
                {
                    selmeriaSrCmosData[i] = MxGeneralIo.GetCmosData(selmeriaSrCmosStartAddr + i);
                    checksumByMXSR += selmeriaSrCmosData[i];
                }

                // The stored checksum at offset 15 is read separately; with a start of 0xE8 its
                // address is 0xE8 + 15 = 0xF7.
                selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.checksum)] = MxGeneralIo.GetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.checksum));

                MxGeneralIo.Close();

                // Offset 0 must hold '*' (0x2A), or NotSupport is returned; in that case the
                // checksum is not compared, but the array stays loaded.
                if (selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.mark)] != Convert.ToByte('*'))
                {
                    result = MxsrErrorCode.NotSupport;
                }
                else
                {
                    // Only the low 8 bits of the sum are compared: bytes summing to 0x1A3 need a
                    // stored checksum of 0xA3.
                    if (selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.checksum)] != Convert.ToByte((checksumByMXSR & 0xFF)))
                    {
                        sb.Remove(0, sb.Length);
                        return MxsrErrorCode.ChecksumError;
                    }
                }
            }
            catch
            {
                return MxsrErrorCode.ParameterError;
            }

            return result;
        }
        /// <summary>
        /// Writes back only the plugin, timeout, fail count, retry, both disk pairs and the command
        /// byte. Mark, boot time and reserved bytes are not written but still count toward the new
        /// checksum through their cached values. It returns true on every path that completes and
        /// needs the BIOS query to have run first.
        /// </summary>
        public static bool WriteSettingToCmos(bool recovery)
        {
            uint checksumByMXSR = 0;

            MxGeneralIo.Open();

            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.plugin), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.plugin)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.bootFailTimeout), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailTimeout)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.bootFailCount), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailCount)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.recoveryRetryTimes), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.recoveryRetryTimes)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.osBusDevFun), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.osBusDevFun)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.osPortPartition), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.osPortPartition)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.cloneBusDevFun), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.cloneBusDevFun)]);
            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.clonePortPartition), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.clonePortPartition)]);

            // The command byte is set from the argument, so any earlier cached value of that byte
            // is replaced.
            if (recovery)
                selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.command)] = 1;
            else
                selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.command)] = 0;

            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.command), selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.command)]);

            // The checksum is summed after the command byte changes, so it matches what the BIOS
            // query checks on the next read.
            for (uint i = 0; i < selmeriaSrCmosData.Count() - 1; i++)
            {
                checksumByMXSR += selmeriaSrCmosData[i];
            }

            MxGeneralIo.SetCmosData(selmeriaSrCmosStartAddr + Convert.ToUInt32(SelmeriaSrCmos.checksum), Convert.ToByte(checksumByMXSR & 0xFF));

            MxGeneralIo.Close();

            return true;
        }

        /// <summary>
        /// Null until the BIOS query runs; each getter and setter below indexes it directly.
        /// </summary>
        static byte[] selmeriaSrCmosData;
        /// <summary>
        /// Base CMOS address of the block, added to each offset as a uint.
        /// </summary>
        static byte selmeriaSrCmosStartAddr;
        /// <summary>
        /// With recovery true, SetWatchdogToManual is called only when the cached mode is Manual or
        /// Auto; with false it is always called. The mode comes from the cached array, so the BIOS
        /// query must run first.
        /// </summary>
        public static void TrigSmartRecovery(bool recovery)
        {
            MxGeneralIo.Open();

            if (recovery)
            {
          
                if ((MxsrRecoveryMode.Manual == QuerySetting.GetRecoveryMode() || (MxsrRecoveryMode.Auto == QuerySetting.GetRecoveryMode())))
                {
                    MxGeneralIo.SetWatchdogToManual();
                }
            }
            else
            {
                 MxGeneralIo.SetWatchdogToManual();
            }

            MxGeneralIo.Close();
        }
        public static MxsrRecoveryMode GetRecoveryMode()
        {
            MxsrRecoveryMode mode = MxsrRecoveryMode.None;

            // PluginDefaultPort is reported as Plugin. Any value not listed stays None.
            switch ((MxsrRecoveryMode)selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.plugin)])
            {
                case MxsrRecoveryMode.None:
                    mode = MxsrRecoveryMode.None;
                    break;
                case MxsrRecoveryMode.Plugin:
                case MxsrRecoveryMode.PluginDefaultPort:
                    mode = MxsrRecoveryMode.Plugin;
                    break;
                case MxsrRecoveryMode.Auto:
                    mode = MxsrRecoveryMode.Auto;
                    break;
                case MxsrRecoveryMode.Manual:
                    mode = MxsrRecoveryMode.Manual;
                    break;
            }
            return mode;
        }
        /// <summary>
        /// Values outside the five listed, such as 0x4, leave the byte unchanged; the new mode is
        /// only cached until WriteSettingToCmos stores it.
        /// </summary>
        public static void SetRecoveryMode(MxsrRecoveryMode mode)
        {
            switch (mode)
            {
                case MxsrRecoveryMode.None:
                case MxsrRecoveryMode.Plugin:
                case MxsrRecoveryMode.Auto:
                case MxsrRecoveryMode.Manual:
                case MxsrRecoveryMode.PluginDefaultPort:
                    selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.plugin)] = Convert.ToByte(mode);
                    break;
            }
        }
        /// <summary>
        /// Returns the cached byte, not a fresh CMOS read.
        /// </summary>
        public static uint GetBootFailCount()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailCount)];
        }
        /// <summary>
        /// Clamped to 1..5, so 0 becomes 1 and 9 becomes 5.
        /// </summary>
        public static void SetBootFailCount(uint count)
        {
            if (count < 1)
                count = 1;

            if (count > 5)
                count = 5;

            selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailCount)] = Convert.ToByte(count);
        }
        public static uint GetBootFailTimeout()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailTimeout)];
        }
        /// <summary>
        /// Only an upper bound of 10 applies, so 0 is stored as it is.
        /// </summary>
        public static void SetBootFailTimeout(uint timeout)
        {
            if (timeout > 10)
                timeout = 10;

            selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.bootFailTimeout)] = Convert.ToByte(timeout);
        }
        public static uint GetRecoveryRetryTimes()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.recoveryRetryTimes)];
        }
        /// <summary>
        /// Clamped to 1..3, so 0 becomes 1 and 7 becomes 3.
        /// </summary>
        public static void SetRecoveryRetryTimes(uint retry)
        {
            if (retry < 1)
                retry = 1;

            if (retry > 3)
                retry = 3;

            selmeriaSrCmosData[Convert.ToUInt32(SelmeriaSrCmos.recoveryRetryTimes)] = Convert.ToByte(retry);
        }
        /// <summary>
        /// A true type fills the clone disk bytes and false fills the OS disk bytes. The device
        /// number goes in the high 5 bits and the function number in the low 3 bits. The port goes
        /// in the high nibble and the partition in the low one. For example, device 0x1F with
        /// function 2 gives 0xFA, and port 2 with part 3 gives 0x23. A device above 31 or a port
        /// above 15 overflows the byte, and Convert.ToByte throws.
        /// </summary>
        public static void SetDisk(bool type, byte device, byte function, byte port, byte part)
        {
            byte busDevFun = Convert.ToByte((device << 3) + (function & 0x07));
            byte portPartition = Convert.ToByte((port << 4) + (part & 0x0f));
            if (type)
            {
                selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.cloneBusDevFun)] = busDevFun;
                selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.clonePortPartition)] = portPartition;
            }
            else
            {
                selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osBusDevFun)] = busDevFun;
                selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osPortPartition)] = portPartition;
            }
        }
        /// <summary>
        /// Reverses the SetDisk packing: 0xFA splits into device 0x1F and function 2, and 0x23 into
        /// port 2 and part 3.
        /// </summary>
        public static void GetDisk(bool type, ref byte device, ref byte function, ref byte port, ref byte part)
        {
            int busDevFun;
            int portPartition;
            if (type)
            {
                busDevFun = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.cloneBusDevFun)];
                portPartition = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.clonePortPartition)];
            }
            else
            {
                busDevFun = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osBusDevFun)];
                portPartition = selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osPortPartition)];
            }
            device = Convert.ToByte(busDevFun >> 3);
            function = Convert.ToByte(busDevFun & 0x07);
            port = Convert.ToByte(portPartition >> 4);
            part = Convert.ToByte(portPartition & 0x0F);
        }
        /// <summary>
        /// Returns the packed byte as SetDisk stored it, not the split fields.
        /// </summary>
        public static uint GetOsBusDev()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osBusDevFun)];
        }
        public static uint GetOsPortPart()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.osPortPartition)];
        }
        public static uint GetCloneBusDev()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.cloneBusDevFun)];
        }
        public static uint GetClonePortPart()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.clonePortPartition)];
        }
        /// <summary>
        /// 1 after WriteSettingToCmos(true) and 0 after false; before either, whatever the BIOS
        /// query read.
        /// </summary>
        public static uint GetCommand()
        {
            return selmeriaSrCmosData[Convert.ToUInt32(QuerySetting.SelmeriaSrCmos.command)];
        }
    }
}
