/*
 * Lets the user choose the system disk or the system partition as the source and another disk or
 * partition as the destination. It checks space and whether the destination needs formatting, can
 * run a format dialog, then writes settings and ini parameters before shutting down. On Load a
 * polling worker reports to the UI thread about every two seconds. Its handler compares disk
 * counts and signatures and calls UpdateDiskList when they differ. UpdateDiskList refills both
 * combo boxes and three parallel lists whose positions match the destination items. The backup
 * click stops the poller and checks the choice, then starts backgroundApply. That worker hands all
 * real work back to the UI thread and waits on an event until that handler finishes, and its
 * completion closes the form.
 */
namespace SmartRecoveryMain
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using System.Threading;
    using System.Drawing;

    using Ionic.Zip;
    using selsaRix;

    public partial class FormBackup : Form
    {
        /// <summary>
        /// Snapshots filled through Util by UpdateDiskList; the positions stored in
        /// m_deviceDiskIndexList and m_devicePartIndexList index into m_diskInfo and m_partInfo, so
        /// these lists must not be refreshed on their own between a rebuild and the use of those
        /// positions.
        /// </summary>
        LinkedList<DiskInfo> m_diskInfo;
        LinkedList<PartitionInfo> m_partInfo;
        LinkedList<LogicalDiskInfo> m_logicalDiskInfo;

        /// <summary>
        /// Set in UpdateDiskList to the disk whose deviceID equals the one derived from
        /// SystemDrive; if no disk matches, it keeps its earlier value.
        /// </summary>
        DiskInfo m_srcDiskInfo;
        /// <summary>
        /// The partition whose deviceID matches the SystemDrive volume; it is the source in
        /// partition mode and also fixes which disk the click handler scans.
        /// </summary>
        PartitionInfo m_srcPartInfo;

        LinkedList<String> m_dstPartList;
        /// <summary>
        /// One entry per destination combo item: a position in m_partInfo, or -1 when the item is a
        /// whole unallocated disk.
        /// </summary>
        LinkedList<int> m_devicePartIndexList;
        /// <summary>
        /// One entry per destination combo item: the position of its disk in m_diskInfo, used for
        /// the disk size and the controller bus lookup.
        /// </summary>
        LinkedList<int> m_deviceDiskIndexList;
        /// <summary>
        /// One entry per destination combo item: the model text, with a partition number added when
        /// the disk has several partitions, shown on labelDest's first line.
        /// </summary>
        LinkedList<String> m_devicePartDesList;

        /// <summary>
        /// Built without cancellation; its DoWork blocks on backgroundApplyResetEvent until the
        /// UI-thread ProgressChanged handler sets it.
        /// </summary>
        BackgroundWorker backgroundApply;
        /// <summary>
        /// Poller that raises ProgressChanged periodically so the disk list can be compared and
        /// rebuilt on the UI thread.
        /// </summary>
        BackgroundWorker backgroundDetectDisk;

        /// <summary>
        /// Set once at the end of backgroundApply_ProgressChanged on every path, which lets the
        /// worker finish and the completion handler close the form.
        /// </summary>
        AutoResetEvent backgroundApplyResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when the poll loop exits, so FormClosing and the backup click can wait, up to 10
        /// seconds, for the poller to stop after CancelAsync.
        /// </summary>
        AutoResetEvent backgroundDetectDiskResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Guards UpdateDiskList; Monitor locks are reentrant, so this only keeps out other
        /// threads, not nested calls on the same thread.
        /// </summary>
        Object thisLock = new Object();

        /// <summary>
        /// Comma-separated 1-based partition numbers such as "1,2", built in buttonBackup_Click and
        /// written out as backupPara.sourcePart.
        /// </summary>
        String srcPart = "";
        /// <summary>
        /// Either the drive of a FAT or FAT32 bootable destination partition or the volume returned
        /// by the format dialog; it prefixes QuerySetting.imagePath and is passed to every ini read
        /// and write.
        /// </summary>
        String dstDiskPath = "";

        public FormBackup()
        {
            InitializeComponent();

            m_diskInfo = new LinkedList<DiskInfo>();
            m_partInfo = new LinkedList<PartitionInfo>();
            m_logicalDiskInfo = new LinkedList<LogicalDiskInfo>();

            m_dstPartList = new LinkedList<String>();
            m_devicePartIndexList = new LinkedList<int>();
            m_deviceDiskIndexList = new LinkedList<int>();
            m_devicePartDesList = new LinkedList<String>();

            // Each localized string replaces the designer text only when StringResource returns
            // non-null, so the designer's English text is the fallback for any missing key.
            String str = StringResource.GetString("FormBackup");
            if (null != str)
                this.Text = str;

            str = StringResource.GetString("FormBackupTip");
            if (null != str)
                toolTipBackup.SetToolTip(this, str);

            str = StringResource.GetString("FormBackupGroupSource");
            if (null != str)
                groupSource.Text = str;

            str = StringResource.GetString("FormBackupGroupSourceTip");
            if (null != str)
                toolTipBackup.SetToolTip(groupSource, str);

            str = StringResource.GetString("FormBackupGroupDestination");
            if (null != str)
                groupDestination.Text = str;

            str = StringResource.GetString("FormBackupGroupDestinationTip");
            if (null != str)
                toolTipBackup.SetToolTip(groupDestination, str);

            str = StringResource.GetString("FormBackupCheckBoxAutoFormat");
            if (null != str)
                checkBoxAutoFormat.Text = str;

            str = StringResource.GetString("FormBackupCheckBoxAutoFormatTip");
            if (null != str)
                toolTipBackup.SetToolTip(checkBoxAutoFormat, str);

            str = StringResource.GetString("FormBackupGroupImageInfo");
            if (null != str)
                groupImageInfo.Text = str;

            str = StringResource.GetString("FormBackupGroupImageInfoTip");
            if (null != str)
                toolTipBackup.SetToolTip(groupImageInfo, str);

            str = StringResource.GetString("FormBackupLabelBuildId");
            if (null != str)
                labelBuildId.Text = str;

            str = StringResource.GetString("FormBackupLabelBuildIdTip");
            if (null != str)
                toolTipBackup.SetToolTip(labelBuildId, str);

            str = StringResource.GetString("FormBackupLabelImageDesc");
            if (null != str)
                labelImageDesc.Text = str;

            str = StringResource.GetString("FormBackupLabelImageDescTip");
            if (null != str)
                toolTipBackup.SetToolTip(labelImageDesc, str);

            str = StringResource.GetString("FormBackupLabelFolderName");
            if (null != str)
            {
                labelFolderName.Text = str;
                // Tag holds the folder-name prefix; it is reset to an empty string further down,
                // so the preview starts with the model name.
                labelFolderName.Tag = str;
            }

            str = StringResource.GetString("FormBackupLabelFolderNameTip");
            if (null != str)
                toolTipBackup.SetToolTip(labelFolderName, str);

            str = StringResource.GetString("FormBackupButtonBackup");
            if (null != str)
                buttonBackup.Text = str;

            str = StringResource.GetString("FormBackupButtonBackupTip");
            if (null != str)
                toolTipBackup.SetToolTip(buttonBackup, str);

            str = StringResource.GetString("FormBackupComboBoxSourceTip");
            if (null != str)
                toolTipBackup.SetToolTip(comboBoxSource, str);

            str = StringResource.GetString("FormBackupTextBoxBuildIdTip");
            if (null != str)
                toolTipBackup.SetToolTip(textBoxBuildId, str);

            str = StringResource.GetString("FormBackupRichTextBoxImageDescriptionTip");
            if (null != str)
                toolTipBackup.SetToolTip(richTextBoxImageDescription, str);

            // Both combos are still empty here; these handlers first run when UpdateDiskList sets
            // SelectedIndex.
            comboBoxSource.SelectedIndexChanged += new EventHandler(comboBoxSource_SelectedIndexChanged);
            comboBoxDestination.SelectedIndexChanged += new EventHandler(comboBoxDestination_SelectedIndexChanged);

            textBoxBuildId.Validated += new EventHandler(textBoxBuildId_Validated);
            labelFolderName.Tag = "";
            // Preview of the image folder name: with model "M" and build ID "B" it reads "M_B";
            // with no build ID it shows the literal pattern, standing for the 14-digit local time
            // chosen at apply time.
            if (textBoxBuildId.Text == "")
                labelFolderName.Text = labelFolderName.Tag.ToString() + selsaRix.Util.GetModelName() + "_yyyyMMddHHmmss";
            else
                labelFolderName.Text = labelFolderName.Tag.ToString() + selsaRix.Util.GetModelName() + "_" + textBoxBuildId.Text;

            FormClosing += new FormClosingEventHandler(FormBackup_FormClosing);
            // With OwnerDraw on, Popup sets the tooltip size and Draw paints the text; both must
            // use the same font or the text is clipped.
            toolTipBackup.OwnerDraw = true;
            toolTipBackup.Popup += new PopupEventHandler(toolTipBackup_Popup);
            toolTipBackup.Draw += new DrawToolTipEventHandler(toolTipBackup_Draw);
        }

        /// <summary>
        /// Warns when the build ID holds characters that RemoveSpecialCharacters would strip, but
        /// leaves the text as typed; it is cleaned only when the backup is applied, so the preview
        /// here can show characters that are later removed.
        /// </summary>
        void textBoxBuildId_Validated(object sender, EventArgs e)
        {
            if (Util.RemoveSpecialCharacters(textBoxBuildId.Text) != textBoxBuildId.Text)
            {
                String strMsg = selsaRix.StringResource.GetString("MsgTxtInvalidBuildId");
                if (null == strMsg)
                    strMsg = SmartRecoveryMain.Properties.Resources.MsgTxtInvalidBuildId;

                String strMsgCap = selsaRix.StringResource.GetString("MsgCapError");
                if (null == strMsgCap)
                    strMsgCap = SmartRecoveryMain.Properties.Resources.MsgCapWarning;
                MessageBox.Show(strMsg, strMsgCap, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            if (textBoxBuildId.Text == "")
                labelFolderName.Text = labelFolderName.Tag.ToString() + selsaRix.Util.GetModelName() + "_yyyyMMddHHmmss";
            else
                labelFolderName.Text = labelFolderName.Tag.ToString() + selsaRix.Util.GetModelName() + "_" + textBoxBuildId.Text;
        }

        /// <summary>
        /// Paints the background, the border and then the tooltip text at (2, 2) in 11-point Arial,
        /// the size Popup measured with.
        /// </summary>
        void toolTipBackup_Draw(object sender, DrawToolTipEventArgs e)
        {
            ToolTip theToolTip = (sender as ToolTip);
            using (Font theFont = new Font("Arial", 11f))
            {
                e.DrawBackground();
                e.DrawBorder();
                e.Graphics.DrawString(theToolTip.GetToolTip(e.AssociatedControl), theFont, Brushes.Black, new PointF(2, 2));
            }
        }

        /// <summary>
        /// Measures the text in the same font and pads it. For example, text measuring 150 by 17
        /// gives a tooltip of 158 by 21, leaving room for the (2, 2) offset used in Draw.
        /// </summary>
        void toolTipBackup_Popup(object sender, PopupEventArgs e)
        {
            ToolTip theToolTip = (sender as ToolTip);
            Size size = new Size();

            using (Font theFont = new Font("Arial", 11f))
                size = TextRenderer.MeasureText(theToolTip.GetToolTip(e.AssociatedControl), theFont);
            size.Width += 8;
            size.Height += 4;
            e.ToolTipSize = size;
        }

        /// <summary>
        /// Stops the poller, waiting up to 10 seconds on the UI thread; its loop checks for
        /// cancellation every 50 ms, so it normally ends within one sleep.
        /// </summary>
        void FormBackup_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (backgroundDetectDisk.IsBusy)
            {
                backgroundDetectDisk.CancelAsync();
                backgroundDetectDiskResetEvent.WaitOne(10000);
            }

            // After this the lists are null; buttonBackup_Click tests m_diskInfo for null before
            // formatting.
            m_diskInfo.Clear();
            m_diskInfo = null;
            m_partInfo.Clear();
            m_partInfo = null;
            m_logicalDiskInfo.Clear();
            m_logicalDiskInfo = null;

            m_dstPartList.Clear();
            m_dstPartList = null;
            m_devicePartIndexList.Clear();
            m_devicePartIndexList = null;
            m_deviceDiskIndexList.Clear();
            m_deviceDiskIndexList = null;
            m_devicePartDesList.Clear();
            m_devicePartDesList = null;

            System.GC.Collect();
        }

        /// <summary>
        /// Rebuilds the source and destination choices from fresh disk, partition and logical-disk
        /// snapshots and tries to keep the user's current selections.
        /// </summary>
        void UpdateDiskList()
        {
            lock (thisLock)
            {
                this.UseWaitCursor = true;
                // Controls stay disabled for the whole rebuild; if an exception escapes, the catch
                // in backgroundDetectDisk_ProgressChanged turns them back on.
                EnableControls(false);

                // Only selections above 0 are remembered, so -1 (nothing selected) and 0 both
                // restore to item 0.
                int srcSelected = 0;
                int dstSelected = 0;

                if (comboBoxSource.SelectedIndex > 0)
                    srcSelected = comboBoxSource.SelectedIndex;

                if (comboBoxDestination.SelectedIndex > 0)
                    dstSelected = comboBoxDestination.SelectedIndex;

                Util.GetDiskInfo(ref m_diskInfo);
                Util.GetPartitionInfo(ref m_partInfo);
                Util.GetLogicalInfo(ref m_logicalDiskInfo);

                //Source
                String tmpStr = Environment.GetEnvironmentVariable("SystemDrive"); //ex:C:
                String tmpStr2 = Util.LogicalDiskToPartition(tmpStr); //ex:\\.\HarddiskVolume1
                String sysDiskDrive = Util.DiskDriveToPartition(tmpStr2); // ex:\\.\PHYSICALDRIVE1

                // Finds the partition whose device path equals the SystemDrive volume; if several
                // match, the last one wins.
                foreach (PartitionInfo partInfo in m_partInfo)
                {
                    if (partInfo.deviceID == tmpStr2)
                    {
                        m_srcPartInfo = partInfo;
                    }
                }

                // remove \\?\, ex: \\?\\PHYSICALDRIVE1, \\?\
                sysDiskDrive = string.Format(@"\\.\{0}", sysDiskDrive.Trim('\\').Trim('.').Trim('\\'));
                // tmpStr2 is reused from here on to collect the drive names on the system disk.
                tmpStr2 = "";

                // sysDiskDrive now has the form \\.\NAME: "\\.\PHYSICALDRIVE1" loses its leading
                // backslashes, the dot and the next backslash to become "PHYSICALDRIVE1", and is
                // rebuilt as "\\.\PHYSICALDRIVE1"; a bare name gets the same prefix.
                foreach (DiskInfo diskInfo in m_diskInfo)
                {
                    if (diskInfo.deviceID == sysDiskDrive)
                    {
                        m_srcDiskInfo = diskInfo;

                        // Queries each partition number from 0 to partitions-1 and joins the drive
                        // names found, for example "C:, D:"; partitions without a drive name
                        // return "" and are left out.
                        for (int i = 0; i < diskInfo.partitions; i++)
                        {
                            String logicalName = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", diskInfo.index, i));
                            if (logicalName != "")
                            {
                                if (tmpStr2 != "")
                                    tmpStr2 += ", ";
                                tmpStr2 += logicalName;
                            }
                        }
                    }
                }

                // The source combo always gets exactly two items: 0 is the whole system disk and 1
                // is the system partition; the size switch, the click handler and byDisk all rely
                // on this order.
                comboBoxSource.Items.Clear();
                labelSourceInfo.Text = "";
                String systemDrive = tmpStr;
                tmpStr = selsaRix.StringResource.GetString("CmmStrDisk");
                if (null == tmpStr)
                    tmpStr = SmartRecoveryMain.Properties.Resources.CmmStrDisk;
                comboBoxSource.Items.Add(string.Format("{0} - {1}", tmpStr, tmpStr2));

                tmpStr = selsaRix.StringResource.GetString("CmmStrPartition");
                if (null == tmpStr)
                    tmpStr = SmartRecoveryMain.Properties.Resources.CmmStrPartition;
                comboBoxSource.Items.Add(string.Format("{0} - {1}", tmpStr, systemDrive));

                //Destination
                comboBoxDestination.Items.Clear();
                labelDest.Text = "";
                m_dstPartList.Clear();
                m_devicePartDesList.Clear();
                m_devicePartIndexList.Clear();
                m_deviceDiskIndexList.Clear();
                // Select pairs each disk with its position in m_diskInfo; every disk except the
                // source disk may become a destination.
                foreach (var disk in m_diskInfo.Select((val, idx) => new { idx, val }))
                {
                    //not source disk
                    if (m_srcDiskInfo.deviceID != disk.val.deviceID)
                    {
                        //unallocated
                        if (disk.val.partitions == 0)
                        {
                            // Disks below 200000000 in size are not offered as destinations.
                            if (disk.val.size < 200000000)
                                continue;

                            // Adds one entry to each parallel list for every combo item, keeping
                            // them aligned; -1 marks a whole-disk target, which GetDestinationSize
                            // and the click handler test for.
                            m_deviceDiskIndexList.AddLast(disk.idx);
                            m_devicePartDesList.AddLast(string.Format("{0}", disk.val.model));
                            m_devicePartIndexList.AddLast(-1);
                            tmpStr = selsaRix.StringResource.GetString("CmmStrUnallocatedDisk");
                            if (null == tmpStr)
                                tmpStr = SmartRecoveryMain.Properties.Resources.CmmStrUnallocatedDisk;
                            comboBoxDestination.Items.Add(tmpStr);
                        }
                        else
                        {
                            // Each partition number is matched to the first m_partInfo entry with
                            // the same index and disk index; a match below 200000000 breaks out
                            // with bfind false, so it adds neither a list entry nor a combo item.
                            for (int i = 0; i < disk.val.partitions; i++)
                            {
                                bool bfind = false;
                                foreach (var part in m_partInfo.Select((part, idx) => new { idx, val = part }))
                                {
                                    if (i == part.val.index && disk.val.index == part.val.diskIndex)
                                    {
                                        if (part.val.size < 200000000)
                                        {
                                            break;
                                        }
                                        bfind = true;
                                        m_deviceDiskIndexList.AddLast(disk.idx);
                                        m_devicePartIndexList.AddLast(part.idx);
                                        tmpStr = selsaRix.StringResource.GetString("CmmStrPartition");
                                        if (null == tmpStr)
                                            tmpStr = SmartRecoveryMain.Properties.Resources.CmmStrPartition;

                                        // With several partitions the description reads like
                                        // "ModelX, Partition#2" (model, partition label, index); a
                                        // single-partition disk shows only the model.
                                        if (disk.val.partitions > 1)
                                            m_devicePartDesList.AddLast(string.Format("{0}, {2}#{1}", disk.val.model, part.val.index, tmpStr));
                                        else
                                            m_devicePartDesList.AddLast(string.Format("{0}", disk.val.model));
                                        break;
                                    }
                                }

                                if (!bfind)
                                    continue;

                                // The combo item text is the partition's drive name, or the
                                // unknown-volume label when it has none.
                                string diskString = string.Format("Disk #{0}, Partition #{1}", disk.val.index, i);
                                tmpStr = Util.PartitionToLogicalDisk(diskString);

                                if (tmpStr == "")
                                {
                                    tmpStr = selsaRix.StringResource.GetString("CmmStrUnknownVolume");
                                    if (null == tmpStr)
                                        tmpStr = SmartRecoveryMain.Properties.Resources.CmmStrUnknownVolume;
                                }

                                comboBoxDestination.Items.Add(tmpStr);
                            }
                        }
                    }
                }

                // Items.Clear left SelectedIndex at -1, so setting it here raises
                // SelectedIndexChanged and refreshes the info labels; a remembered index beyond
                // the new item count falls back to 0.
                if (comboBoxSource.Items.Count > 0)
                {
                    if (srcSelected < comboBoxSource.Items.Count)
                        comboBoxSource.SelectedIndex = srcSelected;
                    else
                        comboBoxSource.SelectedIndex = 0;
                }

                if (comboBoxDestination.Items.Count > 0)
                {
                    if (dstSelected < comboBoxDestination.Items.Count)
                        comboBoxDestination.SelectedIndex = dstSelected;
                    else
                        comboBoxDestination.SelectedIndex = 0;
                }

                this.UseWaitCursor = false;
                EnableControls(true);
            }
        }

        /// <summary>
        /// Starts the poller immediately; backgroundApply is only set up here and is run later by
        /// the backup click.
        /// </summary>
        void FormBackup_Load(object sender, EventArgs e)
        {
            backgroundDetectDisk = new BackgroundWorker();
            backgroundDetectDisk.WorkerSupportsCancellation = true;
            backgroundDetectDisk.WorkerReportsProgress = true;
            backgroundDetectDisk.DoWork += new DoWorkEventHandler(backgroundDetectDisk_DoWork);
            backgroundDetectDisk.ProgressChanged += new ProgressChangedEventHandler(backgroundDetectDisk_ProgressChanged);
            backgroundDetectDisk.RunWorkerAsync();

            backgroundApply = new BackgroundWorker();
            backgroundApply.WorkerSupportsCancellation = false;
            backgroundApply.WorkerReportsProgress = true;
            backgroundApply.DoWork += new DoWorkEventHandler(backgroundApply_DoWork);
            backgroundApply.ProgressChanged += new ProgressChangedEventHandler(backgroundApply_ProgressChanged);
            backgroundApply.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundApply_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs after backgroundApply_ProgressChanged sets its event, so the form closes whether or
        /// not the user confirmed the restart.
        /// </summary>
        void backgroundApply_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on the UI thread for backgroundApply. It queries partitions afresh, takes the
        /// controller bus of the source disk and sets mBoot to the 1-based index of the last
        /// bootable partition on it. For example, a bootable partition with index 0 gives mBoot 1,
        /// and no bootable partition leaves it at 0. The same is then done for the destination
        /// before the restart prompt.
        /// </summary>
        void backgroundApply_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            byte mPort = 0, mChannel = 0, mId = 0, mLun = 0, mBoot = 0;
            uint diskIndex = 0;

            LinkedList<PartitionInfo> partList = new LinkedList<PartitionInfo>();
            Util.GetDiskControllerBus(m_srcDiskInfo, ref mPort, ref mChannel, ref mId, ref mLun);
            Util.GetPartitionInfo(ref partList);
            foreach (var partInfo in partList)
            {
                if (m_srcPartInfo.diskIndex != partInfo.diskIndex)
                    continue;
                if (partInfo.bootable == true)
                {
                    mBoot = System.Convert.ToByte(partInfo.index + 1);
                }
            }

            QuerySetting.SetDisk(false, mChannel, mId, mLun, mBoot);

            // dest disk
            Util.GetDiskControllerBus(m_diskInfo.ElementAt(m_deviceDiskIndexList.ElementAt(comboBoxDestination.SelectedIndex)), ref mPort, ref mChannel, ref mId, ref mLun);

            // The destination disk index comes from the m_partInfo entry recorded for the selected
            // item, while the bootable scan below uses the fresh partList.
            diskIndex = m_partInfo.ElementAt(m_devicePartIndexList.ElementAt(comboBoxDestination.SelectedIndex)).diskIndex;
            foreach (var partInfo in partList)
            {
                if (diskIndex != partInfo.diskIndex)
                    continue;

                if (partInfo.bootable == true)
                {
                    mBoot = System.Convert.ToByte(partInfo.index + 1);
                }
            }


            QuerySetting.SetDisk(true, mChannel, mId, mLun, mBoot);

            String tmpStr = selsaRix.StringResource.GetString("MsgTxtBackupRestart");
            if (null == tmpStr)
                tmpStr = SmartRecoveryMain.Properties.Resources.MsgTxtBackupRestart;

            String tmpStr2 = selsaRix.StringResource.GetString("MsgCapQuestion");
            if (null == tmpStr2)
                tmpStr2 = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;

            if (DialogResult.OK == MessageBox.Show(tmpStr, tmpStr2, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
            {
                // From here on, the restart has been confirmed.
                QuerySetting.WriteSettingToCmos(false);

                String partimgDir = dstDiskPath + QuerySetting.imagePath;
                // The existing folders under the image path on the destination are read so the new
                // folder name can be made unique.
                String[] imageFolders = Directory.GetDirectories(partimgDir);
                String modelName = Util.GetModelName();

                // Cleans the build ID in the text box itself, so the stored and shown values
                // agree.
                textBoxBuildId.Text = Util.RemoveSpecialCharacters(textBoxBuildId.Text);
                string buildId = textBoxBuildId.Text;
                // An empty build ID becomes the local time as 14 digits: four for the year, then
                // two each for month, day, hour, minute and second.
                if (buildId == "")
                {
                    DateTime now = DateTime.Now;
                    buildId = string.Format("{0:0000}{1:00}{2:00}", now.Year, now.Month, now.Day)
                        + string.Format("{0:00}{1:00}{2:00}", now.Hour, now.Minute, now.Second);
                }

                // Compares folder names without regard to case against MODEL_ID. On a clash it
                // tries the original ID with _1, _2 and so on: with folders "M_B" and "M_B_1"
                // present, it ends with "B_2".
                string tempBuildId = buildId;
                bool bFind = false;
                int dupCount = 0;
                do
                {
                    bFind = false;
                    foreach (string folderPath in imageFolders)
                    {
                        if (Path.GetFileName(folderPath).ToUpper() == string.Format("{0}_{1}", modelName, tempBuildId).ToUpper())
                        {
                            bFind = true;
                            break;
                        }
                    }

                    if (bFind)
                    {
                        dupCount++;
                        tempBuildId = buildId + "_" + dupCount;
                    }
                } while (bFind == true);
                buildId = tempBuildId;

                QuerySetting.BackupPara backupPara;
                backupPara.result = "";
                backupPara.sourcePart = srcPart;
                // Source item 0 is the whole disk, so byDisk is "1"; item 1 gives "0".
                if (comboBoxSource.SelectedIndex == 0)
                    backupPara.byDisk = "1";
                else
                    backupPara.byDisk = "0";
                backupPara.buildId = buildId;

                bool backupIniResult = QuerySetting.WriteBackupPara(ref backupPara, dstDiskPath);

                QuerySetting.ImagePara imagePara = new QuerySetting.ImagePara();
                imagePara.model = Util.GetModelName();
                imagePara.buildId = backupPara.buildId;
                imagePara.imageDescription = richTextBoxImageDescription.Text;

                bool imageIniResult = QuerySetting.WriteImagePara(ref imagePara, dstDiskPath);

                // The shutdown is triggered only when both ini files were written; otherwise a
                // message names the destination path and the form still closes when the worker
                // completes.
                if (true == backupIniResult && true == imageIniResult)
                {
                    QuerySetting.TrigSmartRecovery(false);
                    Util.Shutdown();
                }
                else
                {
                    MessageBox.Show(string.Format(@"write ini fail! the ini root disk is {0}", dstDiskPath));
                }
            }
            else
            {
                EnableControls(true);
                this.UseWaitCursor = false;
            }

            // Must be reached on every path; otherwise backgroundApply_DoWork waits forever and
            // the form never closes.
            backgroundApplyResetEvent.Set();
        }

        /// <summary>
        /// Moves the apply step onto the UI thread through ReportProgress, since it shows message
        /// boxes and reads controls, then blocks until that handler signals.
        /// </summary>
        void backgroundApply_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            worker.ReportProgress(0);
            backgroundApplyResetEvent.WaitOne();
        }

        /// <summary>
        /// Runs on the UI thread on each poll. It rebuilds when the disk count differs or when any
        /// disk's signature differs at the same position, so a reordered list also counts as a
        /// change.
        /// </summary>
        void backgroundDetectDisk_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            LinkedList<DiskInfo> tmpDiskInfo = new LinkedList<DiskInfo>();

            Util.GetDiskInfo(ref tmpDiskInfo);

            try
            {
                if (this.m_diskInfo.Count != tmpDiskInfo.Count)
                {
                    UpdateDiskList();
                }
                else
                {
                    for (int i = 0; i < m_diskInfo.Count; i++)
                    {
                        if (m_diskInfo.ElementAt(i).signature != tmpDiskInfo.ElementAt(i).signature)
                        {
                            UpdateDiskList();
                            break;
                        }
                    }
                }
            }
            catch
            {
                // A rebuild that failed part way gives the controls back.
                this.UseWaitCursor = false;
                EnableControls(true);
            }

            // The temporary snapshot is only used for comparing.
            tmpDiskInfo.Clear();
            tmpDiskInfo = null;
        }

        /// <summary>
        /// i counts 0 to 39 and reports only at 0, so the first report is immediate and later ones
        /// come every 40 × 50 ms, about two seconds. Cancellation is checked every 50 ms.
        /// </summary>
        void backgroundDetectDisk_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int i = 0;
            while (true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                if (i == 0)
                {
                    worker.ReportProgress(0);
                }
                i++;
                i %= 40;
                Thread.Sleep(50);
            }

            // Signals FormClosing or buttonBackup_Click, which may be waiting after CancelAsync.
            backgroundDetectDiskResetEvent.Set();
        }

        /// <summary>
        /// Adds the source's used and free space to the caller's values, so callers start both at
        /// 0. Partitions with a drive name add size minus free space to used and free space to
        /// free. Partitions without one add their whole size to used. For example, a 100 GB C: with
        /// 40 GB free plus an unnamed 500 MB partition gives 60.5 GB used and 40 GB free.
        /// </summary>
        void GetSourceSize(Boolean byDisk, ref UInt64 usedSize, ref UInt64 freeSize)
        {
            String diskStr = ""; //example: Disk #0, Partition #1
            String logicalDiskStr = "";

            if (byDisk)
            {
                for (int i = 0; i < m_srcDiskInfo.partitions; i++)
                {
                    diskStr = string.Format("Disk #{0}, Partition #{1}", m_srcDiskInfo.index, i);

                    logicalDiskStr = Util.PartitionToLogicalDisk(diskStr);

                    if (logicalDiskStr != "")
                    {
                        foreach (LogicalDiskInfo logicalInfo in m_logicalDiskInfo)
                        {
                            if (logicalInfo.deviceID != logicalDiskStr)
                                continue;

                            usedSize += (logicalInfo.size - logicalInfo.freeSpace);
                            freeSize += logicalInfo.freeSpace;
                        }
                    }
                    else
                    {
                        foreach (var val in m_partInfo)
                        {
                            if (val.diskIndex != m_srcDiskInfo.index)
                                continue;

                            if (val.index != i)
                                continue;

                            usedSize += val.size;
                        }
                    }
                }
            }
            else
            {
                // Partition mode counts only the system partition, with the same rule for a
                // missing drive name.
                diskStr = string.Format("Disk #{0}, Partition #{1}", m_srcPartInfo.diskIndex, m_srcPartInfo.index);
                logicalDiskStr = Util.PartitionToLogicalDisk(diskStr);

                if (logicalDiskStr != "")
                {
                    foreach (LogicalDiskInfo logicalInfo in m_logicalDiskInfo)
                    {
                        if (logicalInfo.deviceID != logicalDiskStr)
                            continue;

                        usedSize += (logicalInfo.size - logicalInfo.freeSpace);
                        freeSize += logicalInfo.freeSpace;
                    }
                }
                else
                {
                    usedSize += m_srcPartInfo.size;
                }
            }
        }

        /// <summary>
        /// Item 0 shows model, used and free space for the whole disk; item 1 shows only used and
        /// free space for the system partition. Any other index, such as -1, leaves the label
        /// unchanged.
        /// </summary>
        private void comboBoxSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboboxSource = sender as ComboBox;
            UInt64 usedSize = 0;
            UInt64 freeSize = 0;
            String CmmStrModel = selsaRix.StringResource.GetString("CmmStrModel");
            if (null == CmmStrModel)
                CmmStrModel = SmartRecoveryMain.Properties.Resources.CmmStrModel;

            String CmmStrUsedSpace = selsaRix.StringResource.GetString("CmmStrUsedSpace");
            if (null == CmmStrUsedSpace)
                CmmStrUsedSpace = SmartRecoveryMain.Properties.Resources.CmmStrUsedSpace;

            String CmmStrFreeSpace = selsaRix.StringResource.GetString("CmmStrFreeSpace");
            if (null == CmmStrFreeSpace)
                CmmStrFreeSpace = SmartRecoveryMain.Properties.Resources.CmmStrFreeSpace;

            String CmmStrBytes = selsaRix.StringResource.GetString("CmmStrBytes");
            if (null == CmmStrBytes)
                CmmStrBytes = SmartRecoveryMain.Properties.Resources.CmmStrBytes;

            switch (comboboxSource.SelectedIndex)
            {
                case 0:
                    GetSourceSize(true, ref usedSize, ref freeSize);
                    // {2:N0} prints the exact byte count with digit grouping, such as 1,234,567 in
                    // an English culture, next to the short size from ConversionSimpleSize.
                    labelSourceInfo.Text = string.Format("{0}: {1}", CmmStrModel, m_srcDiskInfo.model) + Environment.NewLine
                        + string.Format("{0}: {1} ({2:N0}) ", CmmStrUsedSpace, Util.ConversionSimpleSize((long)usedSize), usedSize) + CmmStrBytes + Environment.NewLine
                        + string.Format("{0}: {1} ({2:N0}) ", CmmStrFreeSpace, Util.ConversionSimpleSize((long)freeSize), freeSize) + CmmStrBytes;
                    break;

                case 1:
                    GetSourceSize(false, ref usedSize, ref freeSize);
                    labelSourceInfo.Text = string.Format("{0}: {1} ({2:N0}) ", CmmStrUsedSpace, Util.ConversionSimpleSize((long)usedSize), usedSize) + CmmStrBytes + Environment.NewLine
                         + string.Format("{0}: {1} ({2:N0}) ", CmmStrFreeSpace, Util.ConversionSimpleSize((long)freeSize), freeSize) + CmmStrBytes;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A partition position of 0 or more reports that partition. A disk position is used only
        /// for -1, where the whole disk size counts as free.
        /// </summary>
        void GetDestinationSize(int partInfoIdx, int diskInfoIdx, ref UInt64 usedSize, ref UInt64 freeSize)
        {
            // part part size
            if (partInfoIdx >= 0)
            {
                PartitionInfo val = m_partInfo.ElementAt(partInfoIdx);

                // get Disk consumed
                String logicalDiskStr = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", val.diskIndex, val.index));

                if (logicalDiskStr != "")
                {
                    foreach (LogicalDiskInfo logicalInfo in m_logicalDiskInfo)
                    {
                        if (logicalInfo.deviceID != logicalDiskStr)
                            continue;

                        // A drive reporting both size and free space as 0 is counted as all free,
                        // using the partition size.
                        if (logicalInfo.size == 0 && logicalInfo.freeSpace == 0)
                        {
                            freeSize += val.size;
                        }
                        else
                        {
                            usedSize += (logicalInfo.size - logicalInfo.freeSpace);
                            freeSize += logicalInfo.freeSpace;
                        }
                    }
                }
                else
                {
                // no fs, ex: unknow
                    usedSize = val.size;
                }

            }
            // get disk size
            else
            {
                DiskInfo val = m_diskInfo.ElementAt(diskInfoIdx);
                freeSize = val.size;
            }
        }

        private void comboBoxDestination_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBoxDestination = sender as ComboBox;
            // Guards the empty list, where SelectedIndex is -1 and the ElementAt lookups below
            // would fail.
            if (comboBoxDestination.Items.Count == 0)
                return;

            UInt64 usedSize = 0;
            UInt64 freeSize = 0;

            // The selected item index is also the position in each parallel list built by
            // UpdateDiskList.
            int partInfoIdx = m_devicePartIndexList.ElementAt(comboBoxDestination.SelectedIndex);
            int diskInfoIdx = m_deviceDiskIndexList.ElementAt(comboBoxDestination.SelectedIndex);

            // get selected part or disk and size
            GetDestinationSize(partInfoIdx, diskInfoIdx, ref usedSize, ref freeSize);

            String CmmStrUsedSpace = selsaRix.StringResource.GetString("CmmStrUsedSpace");
            if (null == CmmStrUsedSpace)
                CmmStrUsedSpace = SmartRecoveryMain.Properties.Resources.CmmStrUsedSpace;

            String CmmStrFreeSpace = selsaRix.StringResource.GetString("CmmStrFreeSpace");
            if (null == CmmStrFreeSpace)
                CmmStrFreeSpace = SmartRecoveryMain.Properties.Resources.CmmStrFreeSpace;

            String CmmStrBytes = selsaRix.StringResource.GetString("CmmStrBytes");
            if (null == CmmStrBytes)
                CmmStrBytes = SmartRecoveryMain.Properties.Resources.CmmStrBytes;
            labelDest.Text = m_devicePartDesList.ElementAt(comboBoxDestination.SelectedIndex) + Environment.NewLine
                + string.Format("{0}: {1} ({2:N0}) ", CmmStrUsedSpace, Util.ConversionSimpleSize((long)usedSize), usedSize) + CmmStrBytes + Environment.NewLine
                + string.Format("{0}: {1} ({2:N0}) ", CmmStrFreeSpace, Util.ConversionSimpleSize((long)freeSize), freeSize) + CmmStrBytes;
        }

        /// <summary>
        /// Checks the chosen source and destination, asks the needed questions and may run the
        /// format dialog before starting backgroundApply. Every early return after the poller is
        /// stopped restarts it.
        /// </summary>
        private void buttonBackup_Click(object sender, EventArgs e)
        {
            if (comboBoxDestination.Items.Count == 0)
            {
                String buttonBackupStr1 = selsaRix.StringResource.GetString("MsgTxtNoDisk");
                if (null == buttonBackupStr1)
                    buttonBackupStr1 = SmartRecoveryMain.Properties.Resources.MsgTxtNoDisk;

                String buttonBackupStr2 = selsaRix.StringResource.GetString("MsgCapWarning");
                if (null == buttonBackupStr2)
                    buttonBackupStr2 = SmartRecoveryMain.Properties.Resources.MsgCapWarning;
                MessageBox.Show(buttonBackupStr1, buttonBackupStr2, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            EnableControls(false);

            // Stops the poller first so UpdateDiskList cannot rebuild the lists and parallel
            // indexes while they are being read.
            if (backgroundDetectDisk.IsBusy)
            {
                backgroundDetectDisk.CancelAsync();
                backgroundDetectDiskResetEvent.WaitOne(10000);
            }

            UInt64 usedSpace = 0;
            String logicDisk = "";

            // Scans every partition on the system partition's disk and records 1-based numbers in
            // srcPart. Whole-disk mode takes every partition. Partition mode takes only the system
            // partition plus bootable partitions without a drive name. For example, bootable index
            // 0 with no drive name and C: at index 1 give "1,2" in partition mode.
            srcPart = "";
            foreach (PartitionInfo partInfo in m_partInfo)
            {
                if (partInfo.diskIndex != m_srcPartInfo.diskIndex)
                    continue;

                logicDisk = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", partInfo.diskIndex, partInfo.index));
                if (logicDisk != "")
                {
                    foreach (LogicalDiskInfo currLogic in m_logicalDiskInfo)
                    {
                        if (currLogic.deviceID != logicDisk)
                            continue;
                        if (comboBoxSource.SelectedIndex == 0)
                        {
                            usedSpace += (currLogic.size - currLogic.freeSpace);
                            if (srcPart == "")
                                srcPart += string.Format("{0}", partInfo.index + 1);
                            else
                                srcPart += string.Format(",{0}", partInfo.index + 1);
                        }
                        else if (comboBoxSource.SelectedIndex == 1 && partInfo.index == m_srcPartInfo.index)
                        {
                            usedSpace += (currLogic.size - currLogic.freeSpace);
                            if (srcPart == "")
                                srcPart += string.Format("{0}", partInfo.index + 1);
                            else
                                srcPart += string.Format(",{0}", partInfo.index + 1);
                        }
                    }
                }
                else // accouting unknow FS
                {
                    if (comboBoxSource.SelectedIndex == 0)
                    {
                        usedSpace += (partInfo.size);
                        if (srcPart == "")
                            srcPart += string.Format("{0}", partInfo.index + 1);
                        else
                            srcPart += string.Format(",{0}", partInfo.index + 1);
                    }
                    else if (comboBoxSource.SelectedIndex == 1 && partInfo.index == m_srcPartInfo.index)
                    {
                        usedSpace += (partInfo.size);
                        if (srcPart == "")
                            srcPart += string.Format("{0}", partInfo.index + 1);
                        else
                            srcPart += string.Format(",{0}", partInfo.index + 1);
                    }
                    else if (partInfo.bootable)
                    {
                        usedSpace += (partInfo.size);
                        if (srcPart == "")
                            srcPart += string.Format("{0}", partInfo.index + 1);
                        else
                            srcPart += string.Format(",{0}", partInfo.index + 1);
                    }

                }
            }

            Boolean bDstNeedFormat = false;
            UInt64 freeSpace = 0;
            // The selected item's disk and partition positions come from the parallel lists.
            DiskInfo diskInfo = m_diskInfo.ElementAt(m_deviceDiskIndexList.ElementAt(comboBoxDestination.SelectedIndex));
            PartitionInfo dstPartInfo;
            // Unallocated disk: the whole disk is free and must be formatted; index uint.MaxValue
            // marks that no partition exists.
            if (m_devicePartIndexList.ElementAt(comboBoxDestination.SelectedIndex) < 0)
            {
                dstPartInfo = new PartitionInfo();
                dstPartInfo.index = uint.MaxValue;
                freeSpace += (diskInfo.size);
                bDstNeedFormat = true;
            }
            else
            {
                // bootable flag
                dstPartInfo = m_partInfo.ElementAt(m_devicePartIndexList.ElementAt(comboBoxDestination.SelectedIndex));

                // not bootable
                if (!dstPartInfo.bootable)
                {
                    // A non-bootable partition is always formatted, so its whole size counts as
                    // free.
                    bDstNeedFormat = true;
                    freeSpace += (dstPartInfo.size); // disk
                }
                else // boot part
                {
                    logicDisk = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", dstPartInfo.diskIndex, dstPartInfo.index));
                    if (logicDisk != "")
                    {
                        foreach (LogicalDiskInfo logicalInfo in m_logicalDiskInfo)
                        {
                            if (logicalInfo.deviceID != logicDisk)
                                continue;

                            // fs type
                            if (logicalInfo.fileSystem == "FAT32" || logicalInfo.fileSystem == "FAT")
                            {
                                // save Destination disk path for reading ini
                                dstDiskPath = logicDisk;

                                freeSpace += logicalInfo.freeSpace; // part
                            }
                            else
                            {
                                bDstNeedFormat = true;
                                freeSpace += dstPartInfo.size;             // disk
                            }

                            break;
                        }

                    }
                    else
                    {
                        bDstNeedFormat = true;
                        freeSpace += (dstPartInfo.size); // disk
                    }
                }
            }

            // Too little space only warns: OK continues with the backup and Cancel aborts.
            if (freeSpace < usedSpace)
            {
                String buttonBackupStr1 = selsaRix.StringResource.GetString("MsgTxtBackupSizeNotEnough");
                if (null == buttonBackupStr1)
                    buttonBackupStr1 = SmartRecoveryMain.Properties.Resources.MsgTxtBackupSizeNotEnough;

                String buttonBackupStr2 = selsaRix.StringResource.GetString("MsgCapQuestion");
                if (null == buttonBackupStr2)
                    buttonBackupStr2 = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;
                if (DialogResult.Cancel == MessageBox.Show(buttonBackupStr1, buttonBackupStr2, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    EnableControls(true);
                    backgroundDetectDisk.RunWorkerAsync();
                    return;
                }
            }

            if (bDstNeedFormat == false)
            {
                QuerySetting.RestorePara restoreConfig = new QuerySetting.RestorePara();
                // A kept partition must also hold readable restore parameters at dstDiskPath, or
                // it is formatted as well.
                if (!QuerySetting.ReadRestorePara(ref restoreConfig, dstDiskPath))
                {
                    bDstNeedFormat = true;
                }
            }

            // When formatting is needed, answering Yes ticks the box and continues; No aborts.
            if (bDstNeedFormat == true && checkBoxAutoFormat.Checked == false)
            {
                String buttonBackupStr1 = selsaRix.StringResource.GetString("MsgTxtRequiredFormat");
                if (null == buttonBackupStr1)
                    buttonBackupStr1 = SmartRecoveryMain.Properties.Resources.MsgTxtRequiredFormat;

                String buttonBackupStr2 = selsaRix.StringResource.GetString("MsgCapQuestion");
                if (null == buttonBackupStr2)
                    buttonBackupStr2 = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;
                if (DialogResult.Yes == MessageBox.Show(buttonBackupStr1, buttonBackupStr2, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    checkBoxAutoFormat.Checked = true;
                }
                else
                {
                    EnableControls(true);
                    backgroundDetectDisk.RunWorkerAsync();
                    return;
                }
            }

            String btnBackupStr1 = selsaRix.StringResource.GetString("MsgTxtStartBackup");
            if (null == btnBackupStr1)
                btnBackupStr1 = SmartRecoveryMain.Properties.Resources.MsgTxtStartBackup;

            String btnBackupStr2 = selsaRix.StringResource.GetString("MsgCapQuestion");
            if (null == btnBackupStr2)
                btnBackupStr2 = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;
            if (DialogResult.No == MessageBox.Show(btnBackupStr1, btnBackupStr2, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                EnableControls(true);
                backgroundDetectDisk.RunWorkerAsync();
            }
            else
            {
                if (checkBoxAutoFormat.Checked)
                {
                    try
                    {
                        // m_diskInfo is null only after FormClosing has cleared the lists.
                        if (m_diskInfo == null)
                        {
                            if (DialogResult.OK == MessageBox.Show("Because of canceling process, You need to redo again.",
                                                                       SmartRecoveryMain.Properties.Resources.MsgCapWarning,
                                                                       MessageBoxButtons.OK,
                                                                       MessageBoxIcon.Warning))
                            {
                                return;
                            }

                        }

                        // The format dialog gets the image file path relative to the working
                        // directory and the destination partition and disk; a whole-disk target
                        // has index uint.MaxValue.
                        FormProcessBackup formProcessBackup = new FormProcessBackup();
                        formProcessBackup.SetSourceFile("./" + QuerySetting.cloneZillaFileName);
                        formProcessBackup.SetPartinfo(dstPartInfo);
                        formProcessBackup.SetDiskinfo(diskInfo);
                        // when extracting compeleted , return here
                        if (DialogResult.OK == formProcessBackup.ShowDialog())
                        {
                            // get extracting HDD volume name
                            dstDiskPath = formProcessBackup.GetDiskVolume();
                            formProcessBackup.Dispose();

                            // After formatting, the partitions and positions can change, so the
                            // lists are rebuilt and the earlier selections are put back by index.
                            int destinationIndex = comboBoxDestination.SelectedIndex;
                            int sourceIndex = comboBoxSource.SelectedIndex;

                            UpdateDiskList();
                            comboBoxSource.SelectedIndex = sourceIndex;
                            comboBoxDestination.SelectedIndex = destinationIndex;
                        }
                        else
                        {
                            // A cancelled or failed format dialog ends the whole program.
                            Application.Exit();
                            // Under Mono, Application.Exit from a dialog ends only the dialog's loop and
                            // leaves the main window's Application.Run waiting, so the process ends here.
                            Environment.Exit(0);
                            return;
                        }
                    }

                    catch (Exception)
                    {
                        // Any exception from the format step re-enables the form and restarts the
                        // poller.
                        EnableControls(true);
                        backgroundDetectDisk.RunWorkerAsync();
                        return;
                    }
                }

                // The poller stays stopped from here, so the lists stay fixed until
                // backgroundApply completes and closes the form.
                this.UseWaitCursor = true;
                backgroundApply.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Turns on or off the three groups and the backup button; the auto-format check box is not
        /// included and stays enabled.
        /// </summary>
        private void EnableControls(Boolean enable)
        {
            groupDestination.Enabled = enable;
            groupSource.Enabled = enable;
            groupImageInfo.Enabled = enable;
            buttonBackup.Enabled = enable;
        }
    }
}
