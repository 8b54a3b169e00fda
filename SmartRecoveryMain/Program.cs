/*
 * Runs a single-instance recovery front end. A named mutex lets only the first process go on;
 * later launches exit without any message. Main sets up the working directory, exception hooks and
 * language, then asks the firmware for its recovery parameters. On success it either opens
 * FormEntry straight away or, with -check, finds the bootable partition that the firmware points
 * to and reads the last backup or restore outcome stored there. That outcome decides whether the
 * window opens. Any other firmware answer shows one localized error box and ends the program.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using selsaRix;

namespace SmartRecoveryMain
{
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread for its dialogs and
        /// COM-based controls.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool bParamCheck = false;
            bool bCreatedNew;
            // Asking for initial ownership only grants it when this call creates the mutex, which
            // happens when no other instance holds the name.
            Mutex mutex = new Mutex(true, "SELMERIA_SMART_RECOVERY_CONFIG", out bCreatedNew);
            if(bCreatedNew == false)
            {
                // A second instance falls through to the end of Main and exits silently.
                mutex.Close();
                mutex = null;
            }
            else
            {
                // Relative paths used later then resolve against the executable's folder, whatever
                // directory the process was started from.
                System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                // Both hooks route through HandleException: ThreadException for UI-thread errors
                // and UnhandledException for all others.
                Application.ThreadException += Application_ThreadException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                if (args != null)
                {
                    foreach (var s in args)
                    {
                        // The match is exact and case-sensitive, and any other argument is
                        // ignored.
                        if (s == "-check")
                        {
                            bParamCheck = true;
                        }
                    }
                }

                string language = QuerySetting.GetLanguage();
                Console.WriteLine(language);
                // A null language falls back to English resources.
                if (language == null)
                    StringResource.InitResource("en");
                else
                    StringResource.InitResource(language);

                // The firmware query must return Success before any check or window. Every other
                // code shows one error box and exits.
                QuerySetting.MxsrErrorCode err = QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();

                if (err == QuerySetting.MxsrErrorCode.Success)
                {
                    // Without -check, bStart stays true and backupResult stays 0, so the window
                    // always opens.
                    bool bStart = true;
                    int backupResult = 0;
                    try
                    {
                        if (bParamCheck == true)
                        {
                            uint cmd = QuerySetting.GetCommand();
                            // This runs for every command value before the disk lookup.
                            QuerySetting.WriteSettingToCmos(true);

                            byte bus = 0, slot = 0, function = 0, partitionIndex = 0;
                            LinkedList<DiskInfo> diskInfoLst = new LinkedList<DiskInfo>();
                            LinkedList<PartitionInfo> partInfoLst = new LinkedList<PartitionInfo>();
                            string imageLogicalDisk = "";

                            // The firmware gives the target as a PCI bus/slot/function plus a
                            // one-based partition number.
                            QuerySetting.GetDisk(true, ref bus, ref slot, ref function, ref partitionIndex);
                            Util.GetDiskInfo(ref diskInfoLst);
                            Util.GetPartitionInfo(ref partInfoLst);

                            foreach (DiskInfo d in diskInfoLst)
                            {
                                byte c = 0, s = 0, b = 0, f = 0;
                                Util.GetDiskControllerBus(d, ref c, ref b, ref s, ref f);
                                // A disk matches when its controller location equals the
                                // firmware's; note the argument order b, s in the call above.
                                if (b == bus && s == slot && f == function)
                                {
                                    foreach (PartitionInfo p in partInfoLst)
                                    {
                                        if (d.index == p.diskIndex)
                                        {
                                            // Partition indexes here are zero-based, so firmware
                                            // partition 2 matches p.index 1 and produces "Disk #0,
                                            // Partition #1" for a disk at index 0.
                                            if (p.bootable == true && partitionIndex == p.index + 1)
                                            {
                                                imageLogicalDisk = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", p.diskIndex, p.index));
                                                // This break leaves only the partition loop, and the
                                                // disk loop keeps scanning, so a later matching disk
                                                // overwrites the result.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // With no matching bootable partition, nothing is read and
                            // backupResult stays 0.
                            if (imageLogicalDisk != "")
                            {
                                if (cmd == 0) // backup
                                {
                                    QuerySetting.BackupPara para = new QuerySetting.BackupPara();
                                    if (QuerySetting.ReadBackupPara(ref para, imageLogicalDisk) == true)
                                    {
                                        // The codes are 0 for nothing recorded, 1 for backup
                                        // result "0" and 2 for any other backup result. The
                                        // restore branch below uses 3 and 4 in the same way.
                                        if (para.result == "")
                                            backupResult = 0;
                                        else if (para.result == "0")
                                            backupResult = 1;
                                        else
                                            backupResult = 2;
                                        // Clearing the stored fields lets a later -check run read
                                        // an empty result, so the same outcome is not reported
                                        // twice.
                                        if (backupResult > 0)
                                        {
                                            para.result = "";
                                            para.buildId = "";
                                            para.byDisk = "";
                                            para.sourcePart = "";
                                            QuerySetting.WriteBackupPara(ref para, imageLogicalDisk);
                                        }
                                    }
                                }
                                else if (cmd == 1) // restore
                                {
                                    QuerySetting.RestorePara para = new QuerySetting.RestorePara();
                                    if (QuerySetting.ReadRestorePara(ref para, imageLogicalDisk) == true)
                                    {
                                        if (para.result == "")
                                            backupResult = 0;
                                        else if (para.result == "0")
                                            backupResult = 3;
                                        else
                                            backupResult = 4;
                                        if (backupResult > 0)
                                        {
                                            para.result = "";
                                            QuerySetting.WriteRestorePara(ref para, imageLogicalDisk);
                                        }
                                    }
                                }
                            }

                            // In check mode the window only opens when there is an outcome to
                            // report.
                            if (backupResult == 0)
                                bStart = false;
                        }
                    }
                    catch
                    {
                        bStart = false;
                    }

                    if (bStart == true)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        // FormEntry gets the 0 to 4 outcome code worked out above.
                        Application.Run(new FormEntry(backupResult));
                    }
                }
                else if (err == QuerySetting.MxsrErrorCode.NotSupport)
                {
                    string MsgTxtMxSrNotSupport = StringResource.GetString("MsgTxtMxSrNotSupport");
                    // Each message first tries the localized string table and falls back to the
                    // embedded resource when that returns null.
                    if (MsgTxtMxSrNotSupport == null) MsgTxtMxSrNotSupport = Properties.Resources.MsgTxtMxSrNotSupport;
                    string MsgCapError = StringResource.GetString("MsgCapError");
                    if (MsgCapError == null) MsgCapError = Properties.Resources.MsgCapError;

                    MessageBox.Show(MsgTxtMxSrNotSupport, MsgCapError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (err == QuerySetting.MxsrErrorCode.ChecksumError)
                {
                    string MsgTxtCmosChecksumError = StringResource.GetString("MsgTxtCmosChecksumError");
                    if (MsgTxtCmosChecksumError == null) MsgTxtCmosChecksumError = Properties.Resources.MsgTxtCmosChecksumError;
                    string MsgCapError = StringResource.GetString("MsgCapError");
                    if (MsgCapError == null) MsgCapError = Properties.Resources.MsgCapError;

                    MessageBox.Show(MsgTxtCmosChecksumError, MsgCapError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if(err == QuerySetting.MxsrErrorCode.ParameterError)
                {
                    string MsgTxtErrorReinstApp = StringResource.GetString("MsgTxtErrorReinstApp");
                    if (MsgTxtErrorReinstApp == null) MsgTxtErrorReinstApp = Properties.Resources.MsgTxtErrorReinstApp;
                    string MsgCapError = StringResource.GetString("MsgCapError");
                    if (MsgCapError == null) MsgCapError = Properties.Resources.MsgCapError;

                    MessageBox.Show(MsgTxtErrorReinstApp, MsgCapError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    string MsgTxtUnknownError = StringResource.GetString("MsgTxtUnknownError");
                    if (MsgTxtUnknownError == null) MsgTxtUnknownError = Properties.Resources.MsgTxtUnknownError;
                    string MsgCapError = StringResource.GetString("MsgCapError");
                    if (MsgCapError == null) MsgCapError = Properties.Resources.MsgCapError;

                    MessageBox.Show(MsgTxtUnknownError, MsgCapError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Ownership was taken when the mutex was created on this thread, so it is released
                // here before the handle is closed.
                if(mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                }
            }
        }

        /// <summary>
        /// This handler receives exceptions thrown on the UI thread while Application.Run is
        /// active.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; the cast assumes it is an Exception.
            HandleException((Exception)e.ExceptionObject);
        }

        static private void HandleException(Exception e)
        {
        }
    }
}
