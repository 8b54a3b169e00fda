/*
 * Lets the user pick a recovery mode, a source device and an image folder, then stores the choice
 * through QuerySetting when Apply is pressed. The constructor localizes captions and tooltips,
 * raises the stored boot fail timeout to a minimum derived from the boot time, and wires the
 * handlers; FormRecovery_Load checks the radio for the stored mode, creates four BackgroundWorkers
 * and starts only the disk detector. The detector wakes the UI thread about every two seconds, and
 * UpdateDiskList rebuilds the device combo when the disks change. Selecting a device loads its
 * restore parameters and lists its matching image folders; selecting an image fills the info box.
 * The apply, delete and beep workers do their UI work in ProgressChanged or RunWorkerCompleted on
 * the UI thread, and AutoResetEvents let Apply, closing and beep stops wait for a worker to
 * finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using selsaRix;
using System.Security.Cryptography;
using Microsoft.Win32;
using SmartRecoveryMain.Properties;
using Ionic.Zip;
using System.Drawing;

namespace SmartRecoveryMain
{
    public partial class FormRecovery : Form
    {
        /// <summary>
        /// Position of the system disk within m_diskInfo, not the disk's own index value.
        /// UpdateDiskList sets it and Apply reads it to record the system disk.
        /// </summary>
        int m_sysDiskIndex = 0;
        /// <summary>
        /// Position of the system partition within m_partInfo. UpdateDiskList keeps the previous
        /// value when no partition matches the system drive.
        /// </summary>
        int m_sysPartIndex = 0;
        /// <summary>
        /// Holds backgroundApply_DoWork until backgroundApply_ProgressChanged, on the UI thread,
        /// has finished its dialogs and saves. Only after that does the worker complete and the
        /// form close.
        /// </summary>
        AutoResetEvent backgroundApplyResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by the beep worker as it stops. Callers that cancel a playing sequence wait on it
        /// for up to ten seconds.
        /// </summary>
        AutoResetEvent backgroundPlayBeepResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when the detector loop exits after cancellation. FormClosing waits on it.
        /// </summary>
        AutoResetEvent backgroundDetectDiskResetEvent = new AutoResetEvent(false);
        LinkedList<DiskInfo> m_diskInfo = null;
        LinkedList<PartitionInfo> m_partInfo = null;
        LinkedList<LogicalDiskInfo> m_logicalDiskInfo = null;
        /// <summary>
        /// These three lists are rebuilt together by UpdateDiskList and stay parallel to the
        /// comboBoxSource items. Entry n holds the first drive letter of item n, its position in
        /// m_diskInfo and its position in m_partInfo, so every lookup uses
        /// comboBoxSource.SelectedIndex.
        /// </summary>
        LinkedList<string> m_deviceNamesList = null;
        LinkedList<int> m_deviceDiskIndexList = null;
        LinkedList<int> m_devicePartIndexList = null;
        QuerySetting.RestorePara m_restorePara;
        /// <summary>
        /// Mode last applied by CheckMode. radioButtonEvent_CheckedChanged reads it to learn which
        /// mode is being left before CheckMode overwrites it.
        /// </summary>
        QuerySetting.MxsrRecoveryMode m_recoveryMode;
        BackgroundWorker backgroundApply;
        BackgroundWorker backgroundPlayBeep;
        BackgroundWorker backgroundDetectDisk;
        BackgroundWorker backgroundDeleteImage;
        /// <summary>
        /// Monitor lock held by UpdateDiskList for the whole rebuild.
        /// </summary>
        object thisLock = new object();

        // Beep information
        int minBootFailTimeout = 0;
        /// <summary>
        /// Entries come in pairs: the even entry goes to MxGeneralIo.Beep with true, and the odd
        /// entry is the milliseconds slept after it. Twelve entries make six pairs.
        /// </summary>
        readonly int[] successBeep = new int[12]{750, 1200, 0, 1200, 750, 1200, 0, 1200, 750, 1200, 0, 1200};
        readonly int[] failBeep = new int[12] { 750, 300, 0, 300, 750, 300, 0, 300, 750, 300, 0, 300 };
        /// <summary>
        /// The preview click handler sets this before starting the beep worker, and the worker
        /// reads it entry by entry.
        /// </summary>
        int[] soundBeep;        // current sound sequence

        /// <summary>
        /// Builds the controls and applies localized texts. It then reconciles the stored boot fail
        /// timeout with the measured boot time and wires the handlers. The BackgroundWorkers are
        /// created later, in FormRecovery_Load, so nothing here may use them.
        /// </summary>
        public FormRecovery()
        {            
            // realize the UI
            InitializeComponent();

            // FormClosing clears and nulls the three info lists, so they exist only while the form
            // is open.
            m_diskInfo = new LinkedList<DiskInfo>();
            m_partInfo = new LinkedList<PartitionInfo>();
            m_logicalDiskInfo = new LinkedList<LogicalDiskInfo>();
            m_deviceNamesList = new LinkedList<string>();
            m_deviceDiskIndexList = new LinkedList<int>();
            m_devicePartIndexList = new LinkedList<int>();
            m_restorePara = new QuerySetting.RestorePara();

            string strString;
            // Every lookup below follows one rule: a null result keeps the designer value, so a
            // missing resource key never blanks a caption or tooltip.
            strString = StringResource.GetString("FormRecovery");
            if (strString != null)
                this.Text = strString;

            strString = StringResource.GetString("FormRecoveryTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this, strString);

            strString = StringResource.GetString("FormRecoveryGroupBoxRecoveryMethod");
            if (strString != null)
                this.groupBoxRecoveryMethod.Text = strString;

            strString = StringResource.GetString("FormRecoveryGroupBoxRecoveryMethodTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.groupBoxRecoveryMethod, strString);

            strString = StringResource.GetString("FormRecoveryRadioButtonPlugin");
            if (strString != null)
                this.radioButtonPlugin.Text = strString;

            strString = StringResource.GetString("FormRecoveryRadioButtonPluginTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.radioButtonPlugin, strString);

            strString = StringResource.GetString("FormRecoveryRadioButtonAuto");
            if (strString != null)
                this.radioButtonAuto.Text = strString;

            strString = StringResource.GetString("FormRecoveryRadioButtonAutoTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.radioButtonAuto, strString);

            strString = StringResource.GetString("FormRecoveryRadioButtonManual");
            if (strString != null)
                this.radioButtonManual.Text = strString;

            strString = StringResource.GetString("FormRecoveryRadioButtonManualTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.radioButtonManual, strString);

            strString = StringResource.GetString("FormRecoveryRadioButtonNone");
            if (strString != null)
                this.radioButtonNone.Text = strString;

            strString = StringResource.GetString("FormRecoveryRadioButtonNoneTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.radioButtonNone, strString);

            strString = StringResource.GetString("FormRecoveryGroupBoxAutoCond");
            if (strString != null)
                this.groupBoxAutoCond.Text = strString;

            strString = StringResource.GetString("FormRecoveryGroupBoxAutoCondTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.groupBoxAutoCond, strString);

            strString = StringResource.GetString("FormRecoveryLabelLastBootTime");
            if (strString != null)
                this.labelLastBootTime.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelLastBootTimeTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelLastBootTime, strString);

            strString = StringResource.GetString("FormRecoveryLabelBootFailTimeout");
            if (strString != null)
                this.labelBootFailTimeout.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelBootFailTimeoutTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelBootFailTimeout, strString);

            strString = StringResource.GetString("FormRecoveryLabelRecoveryRetry");
            if (strString != null)
                this.labelRecoveryRetry.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelRecoveryRetryTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelRecoveryRetry, strString);

            strString = StringResource.GetString("FormRecoveryLabelBootFailCount");
            if (strString != null)
                this.labelBootFailCount.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelBootFailCountTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelBootFailCount, strString);

            strString = StringResource.GetString("FormRecoveryCheckBoxRecoveryPeriod");
            if (strString != null)
                this.checkBoxRecoveryPeriod.Text = strString;

            strString = StringResource.GetString("FormRecoveryCheckBoxRecoveryPeriodTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.checkBoxRecoveryPeriod, strString);

            strString = StringResource.GetString("FormRecoveryLabelSelectStartDateTime");
            if (strString != null)
                this.checkBoxSelectStartDateTime.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelSelectStartDateTimeTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.checkBoxSelectStartDateTime, strString);

            strString = StringResource.GetString("FormRecoveryGroupSource");
            if (strString != null)
                this.groupSource.Text = strString;

            strString = StringResource.GetString("FormRecoveryGroupSourceTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.groupSource, strString);

            strString = StringResource.GetString("FormRecoveryLabelSourceInfo");
            if (strString != null)
                this.labelSourceInfo.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelSourceInfoTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelSourceInfo, strString);

            strString = StringResource.GetString("FormRecoveryLabelSelectFolderFile");
            if (strString != null)
                this.labelSelectFolderFile.Text = strString;

            strString = StringResource.GetString("FormRecoveryLabelSelectFolderFileTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.labelSelectFolderFile, strString);

            strString = StringResource.GetString("FormRecoveryGroupOption");
            if (strString != null)
                this.groupOption.Text = strString;

            strString = StringResource.GetString("FormRecoveryGroupOptionTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.groupOption, strString);

            strString = StringResource.GetString("FormRecoveryCheckBoxBeep");
            if (strString != null)
                this.checkBoxBeep.Text = strString;

            strString = StringResource.GetString("FormRecoveryCheckBoxBeepTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.checkBoxBeep, strString);

            strString = StringResource.GetString("FormRecoveryButtonSuccessPreview");
            if (strString != null)
                this.buttonSuccessPreview.Text = strString;

            strString = StringResource.GetString("FormRecoveryButtonSuccessPreviewTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.buttonSuccessPreview, strString);

            strString = StringResource.GetString("FormRecoveryButtonFailPreview");
            if (strString != null)
                this.buttonFailPreview.Text = strString;

            strString = StringResource.GetString("FormRecoveryButtonFailPreviewTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.buttonFailPreview, strString);

            strString = StringResource.GetString("FormRecoveryButtonStartRecovery");
            if (strString != null)
                this.buttonStartRecovery.Text = strString;

            strString = StringResource.GetString("FormRecoveryButtonStartRecoveryTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.buttonStartRecovery, strString);

            strString = StringResource.GetString("FormRecoveryButtonDeleteImage");
            if (strString != null)
                this.buttonDelete.Text = strString;

            strString = StringResource.GetString("FormRecoveryButtonDeleteImageTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.buttonDelete, strString);

            strString = StringResource.GetString("FormRecoveryTextBoxLastBootTimeTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.textBoxLastBootTime, strString);

            strString = StringResource.GetString("FormRecoveryTextBoxBootFailTimeoutTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.textBoxBootFailTimeout, strString);

            strString = StringResource.GetString("FormRecoveryTextBoxRecoveryRetryTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.textBoxRecoveryRetry, strString);

            strString = StringResource.GetString("FormRecoveryTextBoxBootFailCountTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.textBoxBootFailCount, strString);

            strString = StringResource.GetString("FormRecoveryTextBoxRecoveryPeriodDayTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.textBoxRecoveryPeriodDay, strString);

            strString = StringResource.GetString("FormRecoveryDateTimePickerNextRecoveryTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.dateTimePickerNextRecovery, strString);

            strString = StringResource.GetString("FormRecoveryComboBoxSourceTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.comboBoxSource, strString);

            strString = StringResource.GetString("FormRecoverycomboBoxImageFolderTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.comboBoxImageFolder, strString);

            strString = StringResource.GetString("FormRecoveryRichTextBoxImageInfoTip");
            if (strString != null)
                toolTipRecovery.SetToolTip(this.richTextBoxImageInfo, strString);

            // All four radios share one handler. They are wired before FormRecovery_Load checks
            // the stored mode, so that first check already runs the handler and builds the device
            // list.
            radioButtonAuto.CheckedChanged += new EventHandler(radioButtonEvent_CheckedChanged);
            radioButtonManual.CheckedChanged += new EventHandler(radioButtonEvent_CheckedChanged);
            radioButtonNone.CheckedChanged += new EventHandler(radioButtonEvent_CheckedChanged);
            radioButtonPlugin.CheckedChanged += new EventHandler(radioButtonEvent_CheckedChanged);


            // bootTime is divided by 60 for the minutes box and compared with minutes times 60, so
            // the code handles it in seconds.
            int bootTime = QuerySetting.GetBootTime();
            minBootFailTimeout = 1;
            // The minimum is bootTime plus 20, rounded up to whole minutes and capped at 10. For
            // bootTime 95, 115/60 is 1 with remainder 55, so 2. For 30, 50 is under 60, so it
            // stays 1. For 700, 720 divides evenly into 12, which is capped to 10.
            if ((minBootFailTimeout * 60) < (bootTime + 20))
            {
                int temp;
                temp = (bootTime + 20) / 60;
                if (((bootTime + 20) % 60) > 0)
                    temp++;
                if (temp > 10)
                    temp = 10;
                minBootFailTimeout = temp;
            }
            // A stored timeout below the minimum is written back as the minimum before the boxes
            // below are filled from the stored settings.
            int bootFailTimeout = Convert.ToInt32(QuerySetting.GetBootFailTimeout());
            if (bootFailTimeout < minBootFailTimeout)
                QuerySetting.SetBootFailTimeout((uint)minBootFailTimeout);

            // The period box is not filled here. It comes from the device's restore parameters
            // once comboBoxSource gets a selection.
            textBoxBootFailCount.Text = QuerySetting.GetBootFailCount().ToString();
            textBoxBootFailTimeout.Text = QuerySetting.GetBootFailTimeout().ToString();
            textBoxRecoveryRetry.Text = QuerySetting.GetRecoveryRetryTimes().ToString();
            // Shown in minutes with two decimals; bootTime 95 appears as 1.58.
            textBoxLastBootTime.Text = string.Format("{0:F2}", bootTime / 60.0);
            // Turning shortcuts off blocks pasting by keyboard shortcut or context menu. Together
            // with textBox_KeyPress, only typed digits and control keys reach these four boxes.
            textBoxBootFailCount.ShortcutsEnabled = false;
            textBoxBootFailTimeout.ShortcutsEnabled = false;
            textBoxRecoveryRetry.ShortcutsEnabled = false;
            textBoxRecoveryPeriodDay.ShortcutsEnabled = false;

            textBoxBootFailCount.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            textBoxBootFailTimeout.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            textBoxRecoveryRetry.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            textBoxRecoveryPeriodDay.KeyPress += new KeyPressEventHandler(textBox_KeyPress);

            // Validated runs after focus leaves a box and clamps its value to that box's range.
            textBoxBootFailCount.Validated += new EventHandler(textBox_Validated);
            textBoxBootFailTimeout.Validated += new EventHandler(textBox_Validated);
            textBoxRecoveryRetry.Validated += new EventHandler(textBox_Validated);
            textBoxRecoveryPeriodDay.Validated += new EventHandler(textBox_Validated);

            // Both combos share one handler, which branches on the sender's Name.
            comboBoxSource.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);
            comboBoxImageFolder.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);

            this.FormClosing += new FormClosingEventHandler(FormRecovery_FormClosing);
            this.buttonStartRecovery.Click += new EventHandler(buttonStartRecovery_Click);
            this.buttonDelete.Click += new EventHandler(buttonDelete_Click);

            // toolTipRecovery is owner drawn, so Popup must set each tip's size and Draw must
            // paint it, both with the same font.
            this.toolTipRecovery.Popup += new PopupEventHandler(toolTipRecovery_Popup);
            this.toolTipRecovery.Draw += new DrawToolTipEventHandler(toolTipRecovery_Draw);
        }

        /// <summary>
        /// Asks for confirmation, and only if a device and an image are both listed builds the
        /// image path and hands it to the delete worker. The form is disabled meanwhile;
        /// backgroundDeleteImage_RunWorkerCompleted enables it again.
        /// </summary>
        void buttonDelete_Click(object sender, EventArgs e)
        {
            string message, messageBoxCaption;
            messageBoxCaption = StringResource.GetString("MsgCapWarning");
            if (messageBoxCaption == null)
                messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;
            message = StringResource.GetString("MsgTxtDeleteImageConfirm");
            if (message == null)
                message = SmartRecoveryMain.Properties.Resources.MsgTxtDeleteImageConfirm;
            if (System.Windows.Forms.DialogResult.Yes ==
                MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                if ((comboBoxSource.Items.Count > 0) && (comboBoxImageFolder.Items.Count > 0))
                {
                    // Device "E:" and image "MODEL_B01" give "E:" plus QuerySetting.imagePath plus
                    // "/MODEL_B01", the same folder the image scan found.
                    string filePath = m_deviceNamesList.ElementAt(comboBoxSource.SelectedIndex) +
                        QuerySetting.imagePath + "/" + comboBoxImageFolder.Text;

                    // Every group and Apply are disabled so no selection or mode change can
                    // rebuild the lists while files are being deleted.
                    groupBoxAutoCond.Enabled = false;
                    groupBoxRecoveryMethod.Enabled = false;
                    groupOption.Enabled = false;
                    groupSource.Enabled = false;
                    buttonStartRecovery.Enabled = false;
                    UseWaitCursor = true;

                    backgroundDeleteImage.RunWorkerAsync(filePath);
                }
            }
        
        }

        /// <summary>
        /// Paints the background, border and tip text at offset 2,2 in 11 point Arial. The font
        /// must match GetToolTipSize, or the text would not fit the size set in
        /// toolTipRecovery_Popup.
        /// </summary>
        void toolTipRecovery_Draw(object sender, DrawToolTipEventArgs e)
        {
            ToolTip s = sender as ToolTip;
            using (Font f = new Font("Arial", 11))
            {
                e.DrawBackground();
                e.DrawBorder();
                e.Graphics.DrawString(s.GetToolTip(e.AssociatedControl), f, Brushes.Black, new PointF(2F, 2F));
            }

        }

        /// <summary>
        /// Measures the tip text in the same font that toolTipRecovery_Draw uses.
        /// </summary>
        Size GetToolTipSize(string tip)
        {
            Size sz = new Size();
            using (Font f = new Font("Arial", 11))
                sz = TextRenderer.MeasureText(tip, f);
            return sz;
        }


        void toolTipRecovery_Popup(object sender, PopupEventArgs e)
        {
            ToolTip s = sender as ToolTip;
            Size sz = GetToolTipSize(s.GetToolTip(e.AssociatedControl));
            // The padding leaves room for the 2 pixel text offset and the border. A text measured
            // at 120 by 18 gives a 128 by 22 tip.
            sz.Width += 8;
            sz.Height += 4;
            e.ToolTipSize = sz;
        }

        /// <summary>
        /// Cancels the disk detector and any playing beep, then waits up to ten seconds for each to
        /// set its event. Closing goes on after that time even if no signal came. The disk,
        /// partition and logical disk lists are then emptied and released.
        /// </summary>
        private void FormRecovery_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (backgroundDetectDisk.IsBusy)
            {
                backgroundDetectDisk.CancelAsync();
                backgroundDetectDiskResetEvent.WaitOne(10000);
            }

            if (backgroundPlayBeep.IsBusy)
            {
                backgroundPlayBeep.CancelAsync();
                backgroundPlayBeepResetEvent.WaitOne(10000);
            }

            m_diskInfo.Clear();
            m_diskInfo = null;
            m_partInfo.Clear();
            m_partInfo = null;
            m_logicalDiskInfo.Clear();
            m_logicalDiskInfo = null;

            GC.Collect();
        }

        /// <summary>
        /// For comboBoxSource, loads that device's restore parameters into the auto-condition
        /// controls and rescans its image folders. For comboBoxImageFolder, fills
        /// richTextBoxImageInfo. When the source branch selects an image, this handler runs again,
        /// reentrantly, through the image combo.
        /// </summary>
        void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.Name == comboBoxSource.Name)
            {
                // Cleared first so a device whose images cannot be read shows no stale details.
                richTextBoxImageInfo.Clear();
                
                // Read restore parameters
                if (QuerySetting.ReadRestorePara(ref m_restorePara, m_deviceNamesList.ElementAt(comboBoxSource.SelectedIndex)))
                {
                    // Only the exact text "1" checks the beep box; anything else leaves it
                    // unchecked.
                    if (m_restorePara.beep == "1")
                    {
                        checkBoxBeep.Checked = true;
                    }
                    else
                    {
                        checkBoxBeep.Checked = false;
                    }

                    // An empty period unchecks the box. "7" sets the text to "7", checks the
                    // period and disables the start-date box. "0" unchecks it. Text ToUInt32
                    // rejects, such as "-1" or letters, falls back to "1" unchecked. Setting
                    // checkBoxRecoveryPeriod.Checked runs its CheckedChanged handler, which may
                    // check the start-date box and move the picker.
                    if (m_restorePara.period == "")
                    {
                        checkBoxRecoveryPeriod.Checked = false;
                    }
                    else
                    {
                        try
                        {
                            textBoxRecoveryPeriodDay.Text = Convert.ToUInt32(m_restorePara.period).ToString();
                            if (Convert.ToUInt32(m_restorePara.period) != 0)
                            {
                                checkBoxRecoveryPeriod.Checked = true;
                                checkBoxSelectStartDateTime.Enabled = false;
                            }
                            else
                            {
                                checkBoxRecoveryPeriod.Checked = false;
                                checkBoxSelectStartDateTime.Enabled = true;
                            }
                        }
                        catch
                        {
                            textBoxRecoveryPeriodDay.Text = "1";
                            checkBoxRecoveryPeriod.Checked = false;
                            checkBoxSelectStartDateTime.Enabled = true;
                        }
                    }

                    // With no stored date and an active period, the next recovery is now plus the
                    // period days, for example now plus 7. A stored date is handed to the picker
                    // as text.
                    if (m_restorePara.nextDate == "")
                    {
                        if (checkBoxRecoveryPeriod.Checked)
                        {
                            checkBoxSelectStartDateTime.Checked = true;
                            dateTimePickerNextRecovery.Value = DateTime.Now.AddDays(Convert.ToDouble(textBoxRecoveryPeriodDay.Text));
                        }
                        else
                        {
                            checkBoxSelectStartDateTime.Checked = false;
                        }
                    }
                    else
                    {
                        checkBoxSelectStartDateTime.Checked = true;
                        dateTimePickerNextRecovery.Text = m_restorePara.nextDate;
                    }

                    // The picker can be edited only while its checkbox is checked.
                    dateTimePickerNextRecovery.Enabled = checkBoxSelectStartDateTime.Checked;
                }
                else
                {
                    // no restore para
                }
                
                //----------------------- Find image -------------------------------
                comboBoxImageFolder.Items.Clear();
                // Any exception in the scan, such as a device without the image directory, ends it
                // and keeps the images already added.
                try
                {
                    // search candidate image from USB, DVD, and CD
                    string path = m_deviceNamesList.ElementAt(cb.SelectedIndex) + QuerySetting.imagePath;
                    string[] candidatePaths = Directory.GetDirectories(path);
                    string modelString = Util.GetModelName();

                    // A folder is listed only if a sibling file "<folder>.ini" exists and its name
                    // splits at the first '_' into a nonempty model and a nonempty build id, with
                    // the model equal to Util.GetModelName ignoring case. "MODEL_B01" gives model
                    // "MODEL" and build id "B01".
                    foreach (string candidatePath in candidatePaths)
                    {
                        if (File.Exists(candidatePath + ".ini"))
                        {
                            string imageName = Path.GetFileName(candidatePath);
                            string strModel, strBuildId;
                            strModel = "";
                            strBuildId = "";
                            if (imageName.IndexOf('_') >= 0)
                            {
                                // Only the first underscore splits: "A_B_C" gives model "A" and
                                // build id "B_C".
                                strModel = imageName.Remove(imageName.IndexOf('_'));
                                strBuildId = imageName.Remove(0, (imageName.IndexOf('_') + 1));

                            }
                            if ((strModel != "") && (strBuildId != ""))
                                if (strModel.ToUpper() == modelString.ToUpper())
                                {
                                    // matched
                                    comboBoxImageFolder.Items.Add(imageName);
                                    // The image whose build id matches the stored restore
                                    // parameter is preselected. If none matches, or none is
                                    // stored (no comm.ini), the first image is selected below.
                                    if ((strBuildId.ToUpper() == (m_restorePara.buildId ?? "").ToUpper()) &&
                                        (m_restorePara.buildId != ""))
                                    {
                                        comboBoxImageFolder.SelectedIndex = comboBoxImageFolder.Items.Count - 1;
                                    }
                                }
                        }
                        else
                        { 
                            //No ini file
                        }
                    }
                }
                catch
                {
                }

                // Set to default
                if (comboBoxImageFolder.Items.Count> 0)
                {
                    // Falls back to the first image when no build id matched. This selection also
                    // fires the image branch that fills the info box.
                    if (comboBoxImageFolder.SelectedIndex < 0)
                    {
                        comboBoxImageFolder.SelectedIndex = 0;
                    }
                }
            }
            else if (cb.Name == comboBoxImageFolder.Name)
            {
                // Every listed name contains '_', because the source branch adds only such names,
                // so both Remove calls find it.
                if (cb.Items.Count > 0)
                {
                    string checkModel = cb.Text.Remove(cb.Text.IndexOf('_'));
                    string checkBuildId = cb.Text.Remove(0, (cb.Text.IndexOf('_') + 1));
                    string imageFolderPath = m_deviceNamesList.ElementAt(comboBoxSource.SelectedIndex) +
                        QuerySetting.imagePath + "/" + comboBoxImageFolder.Text;
                    // Only the part of the clonezilla-img file before the first '.' is used as the
                    // creation text; an image without the file shows none.
                    string imageCreateFile = imageFolderPath + "/clonezilla-img";
                    // Split returns at least one element, so imageMethod[0] exists even when the
                    // file is missing and the text is empty. In that case the time shown is just a
                    // line break.
                    string[] imageMethod = (File.Exists(imageCreateFile) ? File.ReadAllText(imageCreateFile) : "").Split('.');
                    string imageCreateTime = imageMethod[0] + Environment.NewLine;
                    string imageCreateField;
                    // A file named "disk" in the image folder selects the by-disk label; otherwise
                    // the by-partition label is used.
                    if (File.Exists(imageFolderPath + "/disk"))
                    {
                        imageCreateField = StringResource.GetString("CmmStrByDisk");
                        if (imageCreateField == null)
                            imageCreateField = SmartRecoveryMain.Properties.Resources.CmmStrByDisk;
                    }
                    else
                    {
                        imageCreateField = StringResource.GetString("CmmStrByPartition");
                        if (imageCreateField == null)
                            imageCreateField = SmartRecoveryMain.Properties.Resources.CmmStrByPartition;
                    }
                    // Removes everything up to the first "at" plus the character after it. In
                    // "made at X", "at" is at 5, so 8 characters go and "X" remains.
                    if (imageCreateTime.IndexOf("at") >= 0)
                        imageCreateTime = imageCreateTime.Remove(0, imageCreateTime.IndexOf("at")+3);
                    // The size is the sum of the lengths of all files under the folder, subfolders
                    // included, formatted by Util.ConversionSimpleSize.
                    long imageSize = new DirectoryInfo(imageFolderPath).GetFiles("*.*", SearchOption.AllDirectories).
                        Select(item => item.Length).Sum();
                    string imageSizeString = Util.ConversionSimpleSize(imageSize);
                    QuerySetting.ImagePara imagePara = new QuerySetting.ImagePara();
                    imagePara.model = checkModel;
                    imagePara.buildId = checkBuildId;

                    // The info box is rewritten only when ReadImagePara succeeds; otherwise it
                    // keeps its previous text.
                    if (QuerySetting.ReadImagePara(ref imagePara, m_deviceNamesList.ElementAt(comboBoxSource.SelectedIndex)))
                    {
                        richTextBoxImageInfo.Clear();
                        // Labels are appended in blue and values in black. Setting SelectionColor
                        // at the end of the text colors whatever AppendText adds next.
                        richTextBoxImageInfo.SelectionColor = Color.Blue;
                        string strString;
                        strString = StringResource.GetString("CmmStrModelName");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrModelName;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imagePara.model + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;

                        strString = StringResource.GetString("CmmStrBuildId");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrBuildId;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imagePara.buildId + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;

                        strString = StringResource.GetString("CmmStrImageChecksum");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrImageChecksum;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imagePara.imageCheckSum + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;

                        strString = StringResource.GetString("CmmStrImageCreateTime");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrImageCreateTime;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imageCreateTime);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;

                        strString = StringResource.GetString("CmmStrImageCreateMethod");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrImageCreateMethod;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imageCreateField + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;

                        strString = StringResource.GetString("CmmStrImageSize");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrImageSize;
                        richTextBoxImageInfo.AppendText(strString);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imageSizeString + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Blue;
                        // The description label gets its own line, and the description comes last
                        // with no trailing line break.
                        strString = StringResource.GetString("CmmStrImageDescription");
                        if (strString == null)
                            strString = SmartRecoveryMain.Properties.Resources.CmmStrImageDescription;
                        richTextBoxImageInfo.AppendText(strString + Environment.NewLine);
                        richTextBoxImageInfo.SelectionColor = Color.Black;
                        richTextBoxImageInfo.AppendText(imagePara.imageDescription);
                    }
                    else
                    {
                    }
                }
            }
        }

        /// <summary>
        /// For the four numeric boxes, drops any key that is neither a digit nor a control
        /// character such as Backspace; Handled set to true discards the character.
        /// </summary>
        void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Name == textBoxBootFailCount.Name ||
                tb.Name == textBoxBootFailTimeout.Name ||
                tb.Name == textBoxRecoveryPeriodDay.Name ||
                tb.Name == textBoxRecoveryRetry.Name)
            {
                if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Clamps a numeric box after focus leaves it. The ranges are: fail count 1 to 5, timeout
        /// minBootFailTimeout to 10, retry 1 to 3, and period 1 to 2000, the period box taking at
        /// most four characters. Unparsable or empty text counts as 0 and is raised to the minimum.
        /// For example, "7" in the fail count box warns and becomes "5".
        /// </summary>
        void textBox_Validated(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Name == textBoxBootFailCount.Name ||
                tb.Name == textBoxBootFailTimeout.Name ||
                tb.Name == textBoxRecoveryPeriodDay.Name ||
                tb.Name == textBoxRecoveryRetry.Name)
            {
                uint min = 0;
                uint max = 0;
                uint value = 0;
                uint.TryParse(tb.Text, out value);

                if (tb.Name == textBoxBootFailCount.Name)
                {
                    min = 1;
                    max = 5;
                }
                else if (tb.Name == textBoxBootFailTimeout.Name)
                {
                    min = (uint)minBootFailTimeout;
                    max = 10;
                }
                else if (tb.Name == textBoxRecoveryRetry.Name)
                {
                    min = 1;
                    max = 3;
                }
                else if (tb.Name == textBoxRecoveryPeriodDay.Name)
                {
                    min = 1;
                    max = 2000;
                }

                if ((value > max) || (value < min))
                {
                    String message;
                    String messageBoxCaption;

                    messageBoxCaption = StringResource.GetString("MsgCapWarning");
                    if (messageBoxCaption == null)
                        messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapWarning;

                    message = StringResource.GetString("MsgTxtValueRange");
                    if (message == null)
                        message = SmartRecoveryMain.Properties.Resources.MsgTxtValueRange;

                    // The range message receives min as the first format argument and max as the
                    // second.
                    message = String.Format(message, min, max);

                    MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (value > max)
                        value = max;
                    else if (value < min)
                        value = min;

                    tb.Text = value.ToString();
                }
            }
        }

        /// <summary>
        /// Unless None is chosen, Apply needs at least one listed image; otherwise it reports an
        /// error and stops. The work itself goes through backgroundApply: its ProgressChanged
        /// handler asks and saves on the UI thread, and its completion closes the form.
        /// </summary>
        void buttonStartRecovery_Click(object sender, EventArgs e)
        {
            if (!radioButtonNone.Checked)
            {
                if (comboBoxImageFolder.Items.Count == 0)
                {
                    String message;

                    String messageBoxCaption;

                    messageBoxCaption = StringResource.GetString("MsgCapError");
                    if (messageBoxCaption == null)
                        messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapError;

                    message = StringResource.GetString("MsgTxtNoRecoveryImage");
                    if (message == null)
                        message = SmartRecoveryMain.Properties.Resources.MsgTxtNoRecoveryImage;

                    MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            UseWaitCursor = true;
            backgroundApply.RunWorkerAsync();
        }

        /// <summary>
        /// Checks the radio for the stored mode, which fires radioButtonEvent_CheckedChanged and
        /// builds the device list. It then creates the workers. Only the disk detector starts here;
        /// the other workers start from buttons.
        /// </summary>
        private void FormRecovery_Load(object sender, EventArgs e)
        {
            // A mode outside these four cases leaves every radio unchecked, so CheckMode changes
            // nothing.
            switch (QuerySetting.GetRecoveryMode())
            {
                case QuerySetting.MxsrRecoveryMode.None:
                    radioButtonNone.Checked = true;
                    break;
                case QuerySetting.MxsrRecoveryMode.Auto:
                    radioButtonAuto.Checked = true;
                    break;
                case QuerySetting.MxsrRecoveryMode.Manual:
                    radioButtonManual.Checked = true;
                    break;
                case QuerySetting.MxsrRecoveryMode.Plugin:
                    radioButtonPlugin.Checked = true;
                    break;
            }

            // realize the play beeper background worker
            backgroundPlayBeep = new BackgroundWorker();
            backgroundPlayBeep.WorkerSupportsCancellation = true;
            backgroundPlayBeep.DoWork += new DoWorkEventHandler(backgroundPlayBeep_DoWork);

            // realize the disk detecting background worker
            backgroundDetectDisk = new BackgroundWorker();
            backgroundDetectDisk.WorkerSupportsCancellation = true;
            backgroundDetectDisk.WorkerReportsProgress = true;
            backgroundDetectDisk.DoWork += new DoWorkEventHandler(backgroundDetectDisk_DoWork);
            backgroundDetectDisk.ProgressChanged += new ProgressChangedEventHandler(backgroundDetectDisk_ProgressChanged);
            // The detector reports on its first pass, so disks are compared at once.
            backgroundDetectDisk.RunWorkerAsync();

            // realize the apply background worker
            backgroundApply = new BackgroundWorker();
            backgroundApply.WorkerSupportsCancellation = false;
            backgroundApply.WorkerReportsProgress = true;
            backgroundApply.DoWork += new DoWorkEventHandler(backgroundApply_DoWork);
            backgroundApply.ProgressChanged += new ProgressChangedEventHandler(backgroundApply_ProgressChanged);
            backgroundApply.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundApply_RunWorkerCompleted);

            // realize the delete background worker
            backgroundDeleteImage = new BackgroundWorker();
            backgroundDeleteImage.WorkerSupportsCancellation = false;
            backgroundDeleteImage.WorkerReportsProgress = true;
            backgroundDeleteImage.DoWork += new DoWorkEventHandler(backgroundDeleteImage_DoWork);
            backgroundDeleteImage.ProgressChanged += new ProgressChangedEventHandler(backgroundDeleteImage_ProgressChanged);
            backgroundDeleteImage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundDeleteImage_RunWorkerCompleted);

            // realize the dateTimePickerNextRecovery
            dateTimePickerNextRecovery.ValueChanged += new EventHandler(dateTimePickerNextRecovery_ValueChanged);
        }

        void backgroundDeleteImage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        { 
        }

        /// <summary>
        /// Removes a directory tree. Each file gets Normal attributes first so read-only files can
        /// be deleted, subdirectories are handled recursively, and the emptied directory is then
        /// removed non-recursively. An exception at any step goes to the caller.
        /// </summary>
        public static bool DeleteDirectory(string target_dir)
        {
            bool result = false;

            string[] files = Directory.GetFiles(target_dir);
            string[] dirs = Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target_dir, false);

            return result;
        }

        /// <summary>
        /// Runs on a worker thread with the image folder path as its argument. It first removes the
        /// files beside the folder named "&lt;folder&gt;.*", then the folder tree. Exceptions are
        /// rethrown so the completion handler receives them in e.Error.
        /// </summary>
        void backgroundDeleteImage_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Delete parameter
                // Delete partition images
                string parName = Path.GetFileName(e.Argument.ToString());
                // For ".../MODEL_B01", the name is "MODEL_B01" and the parent is "...". The
                // pattern "MODEL_B01.*" in the parent matches "MODEL_B01.ini".
                string parPath = Path.GetDirectoryName(e.Argument.ToString());
                string[] imageFiles = 
                    Directory.GetFiles(parPath, parName + ".*");
                foreach (string imageFile in imageFiles)
                {
                    File.SetAttributes(imageFile, FileAttributes.Normal);
                    File.Delete(imageFile);
                }

                DeleteDirectory(e.Argument.ToString());
            }
            catch
            {
                // RunWorkerCompleted reports it.
                throw;
            }        
        }

        /// <summary>
        /// On the UI thread, shows the result, enables the form and rebuilds the device list.
        /// UpdateDiskList selects item 0, so the previous index is put back afterwards, which
        /// rescans that device's images without the deleted one.
        /// </summary>
        void backgroundDeleteImage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string message, messageBoxCaption;
            messageBoxCaption = StringResource.GetString("MsgCapInfo");
            if (messageBoxCaption == null)
                messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapInfo;
            message = StringResource.GetString("MsgTxtDeleteImageComplete");
            if (message == null)
                message = SmartRecoveryMain.Properties.Resources.MsgTxtDeleteImageComplete;
            // A failed delete shows its error instead.
            if (e.Error != null)
                message = e.Error.Message;

            MessageBox.Show(message, messageBoxCaption, MessageBoxButtons.OK);
            groupBoxAutoCond.Enabled = true;
            groupBoxRecoveryMethod.Enabled = true;
            groupOption.Enabled = true;
            groupSource.Enabled = true;
            buttonStartRecovery.Enabled = true;
            UseWaitCursor = false;
            int index = comboBoxSource.SelectedIndex;
            UpdateDiskList();
            comboBoxSource.SelectedIndex = index;
        }

        /// <summary>
        /// Keeps the picker in the future: a past value becomes now plus the period days, at least
        /// one. Setting Value raises this event again, but the new value is in the future, so it
        /// stops there. Empty period text parses to 0, becomes 1, and gives now plus one day.
        /// </summary>
        void dateTimePickerNextRecovery_ValueChanged(object sender, EventArgs e)
        {
            if (dateTimePickerNextRecovery.Value < DateTime.Now)
            {
                uint day = 0;
                uint.TryParse(textBoxRecoveryPeriodDay.Text, out day);
                if (day == 0)
                    day = 1;
                dateTimePickerNextRecovery.Value = DateTime.Now.AddDays(day);
            }
        }

        /// <summary>
        /// Runs once DoWork returns, which happens only after ProgressChanged sets
        /// backgroundApplyResetEvent. The form closes whether the user saved or cancelled.
        /// </summary>
        void backgroundApply_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Performs all of Apply on the UI thread. It locks the form, stops a playing beep, and
        /// asks whether to recover now; None skips the question and counts as No. Unless the answer
        /// is Cancel, it saves the mode, the auto conditions, the disk locations and the restore
        /// parameters. Finally it releases the waiting worker.
        /// </summary>
        void backgroundApply_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            groupBoxAutoCond.Enabled = false;
            groupBoxRecoveryMethod.Enabled = false;
            groupOption.Enabled = false;
            groupSource.Enabled = false;
            buttonStartRecovery.Enabled = false;

            if (backgroundPlayBeep.IsBusy)
            {
                backgroundPlayBeep.CancelAsync();
                backgroundPlayBeepResetEvent.WaitOne(10000);
            }

            String message;
            String messageBoxCaption;
            // The answers are kept in a local: setting the form's own DialogResult closes a modal
            // form at once under Mono, before the settings below are saved.
            DialogResult answer;

            if (radioButtonNone.Checked)
                answer = System.Windows.Forms.DialogResult.No;
            else
            {
                messageBoxCaption = StringResource.GetString("MsgCapQuestion");
                if (messageBoxCaption == null)
                    messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;

                message = StringResource.GetString("MsgTxtRecoveryNow");
                if (message == null)
                    message = SmartRecoveryMain.Properties.Resources.MsgTxtRecoveryNow;

                answer = MessageBox.Show(message, messageBoxCaption,
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            }

            // Cancel saves nothing, but the worker is still released, so the form closes.
            if (answer != System.Windows.Forms.DialogResult.Cancel)
            {
                // Save restore mode
                if (radioButtonAuto.Checked)
                    QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.Auto);
                else if (radioButtonManual.Checked)
                    QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.Manual);
                else if (radioButtonPlugin.Checked)
                    QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.Plugin);
                else if (radioButtonNone.Checked)
                    QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.None);

                // Save recovery para
                UInt32 uValue;

                // The three auto conditions are stored only in Auto mode. Unparsable text stores
                // 0, although Validated normally keeps the boxes in range.
                if (radioButtonAuto.Checked)
                {
                    UInt32.TryParse(textBoxBootFailCount.Text, out uValue);
                    QuerySetting.SetBootFailCount(uValue);
                    UInt32.TryParse(textBoxBootFailTimeout.Text, out uValue);
                    QuerySetting.SetBootFailTimeout(uValue);
                    UInt32.TryParse(textBoxRecoveryRetry.Text, out uValue);
                    QuerySetting.SetRecoveryRetryTimes(uValue);
                }

                // The system disk is recorded with SetDisk(false, …) and the selected source with
                // SetDisk(true, …). Each partition is passed as its own index plus one, so
                // partition index 0 is stored as 1.
                if (!radioButtonNone.Checked)
                {
                    byte Bus, Dev, Fun, Port;
                    // backup system disk information
                    Bus = 0;
                    Dev = 0;
                    Fun = 0;
                    Port = 0;
                    Util.GetDiskControllerBus(m_diskInfo.ElementAt<DiskInfo>(m_sysDiskIndex),
                        ref Port, ref Bus, ref Dev, ref Fun);
                    QuerySetting.SetDisk(false, Bus, Dev, Fun, Convert.ToByte(m_partInfo.ElementAt<PartitionInfo>(m_sysPartIndex).index + 1));

                    // With no source listed, the source is stored as all zeros and the mode is
                    // replaced by PluginDefaultPort, which the restore parameters below pick up
                    // through GetRecoveryMode.
                    if (comboBoxSource.Items.Count > 0)
                    {
                        Util.GetDiskControllerBus(m_diskInfo.ElementAt<DiskInfo>(
                            m_deviceDiskIndexList.ElementAt(comboBoxSource.SelectedIndex)),
                            ref Port, ref Bus, ref Dev, ref Fun);

                        QuerySetting.SetDisk(true, Bus, Dev, Fun,
                            Convert.ToByte(m_partInfo.ElementAt<PartitionInfo>(
                            m_devicePartIndexList.ElementAt(comboBoxSource.SelectedIndex)).index + 1));
                    }
                    else
                    {
                        QuerySetting.SetDisk(true, 0, 0, 0, 0);
                        QuerySetting.SetRecoveryMode(QuerySetting.MxsrRecoveryMode.PluginDefaultPort);
                    }
                }

                // Runs after the mode and both disk records are set, so the CMOS write includes
                // them.
                QuerySetting.WriteSettingToCmos(true);

                // Save restore info and others
                m_restorePara.mode = System.Convert.ToUInt32(QuerySetting.GetRecoveryMode()).ToString();

                if (!radioButtonNone.Checked)
                {
                    // Init result
                    m_restorePara.result = "";

                    // Save beep setting
                    if (checkBoxBeep.Checked)
                        m_restorePara.beep = "1";
                    else
                        m_restorePara.beep = "0";

                    // new ini for xml mark and Set Bus, Device, and Function
                    m_restorePara.osBusDevFun = string.Format("{0:X}", QuerySetting.GetOsBusDev());
                    // Both values are stored as uppercase hex without a prefix; 31 becomes "1F".
                    m_restorePara.osPortPartition = string.Format("{0:X}", QuerySetting.GetOsPortPart());

                    // Set next recovery date
                    if (checkBoxRecoveryPeriod.Checked)
                        m_restorePara.period = textBoxRecoveryPeriodDay.Text;
                    else
                        m_restorePara.period = "0";
                    // The date is stored as the picker's text in its "yyyy/MM/dd HH:mm:ss" format,
                    // only when its box is checked and the value is still in the future. Otherwise
                    // it is empty, which the source branch reads back as "no date".
                    if (checkBoxSelectStartDateTime.Checked)
                    {
                        if (dateTimePickerNextRecovery.Value > DateTime.Now)
                            m_restorePara.nextDate = dateTimePickerNextRecovery.Text;
                        else
                            m_restorePara.nextDate = "";
                    }
                    else
                        m_restorePara.nextDate = "";

                    // Set build id of the selected image
                    try
                    {
                        // Stores the text after the first '_' of the selected image, split the
                        // same way as the scan, so the source branch can preselect the same build
                        // next time. A name without '_' stores an empty build id.
                        string imageName = comboBoxImageFolder.Text;
                        string strModel, strBuildId;
                        strModel = "";
                        strBuildId = "";
                        if (imageName.IndexOf('_') >= 0)
                        {
                            strModel = imageName.Remove(imageName.IndexOf('_'));
                            strBuildId = imageName.Remove(0, (imageName.IndexOf('_') + 1));
                        }
                        m_restorePara.buildId = strBuildId;
                    }
                    catch
                    {
                        m_restorePara.buildId = "";
                    }
                }
                else
                {
                    // None clears every restore field except the mode.
                    m_restorePara.result = "";
                    m_restorePara.beep = "";
                    m_restorePara.osBusDevFun = "";
                    m_restorePara.osPortPartition = "";
                    m_restorePara.period = "";
                    m_restorePara.nextDate = "";
                    m_restorePara.buildId = "";
                }

                // Write restore information
                try
                {
                    // Written to the selected device. Any failure is ignored, including the case
                    // where nothing is selected and ElementAt throws.
                    QuerySetting.WriteRestorePara(ref m_restorePara,
                        m_deviceNamesList.ElementAt(comboBoxSource.SelectedIndex));
                }
                catch
                {
                }

                                

                if (radioButtonAuto.Checked)
                {
                    // Auto mode signals a named global event and shows no restart prompt. The
                    // event exists only while the service runs; without it nothing is signalled.
                    EventWaitHandle recoveryEvent;
                    if (EventWaitHandle.TryOpenExisting("Global\\SelmeriaSmartRecoveryEvent", out recoveryEvent))
                        using (recoveryEvent)
                            recoveryEvent.Set();
                }
                else if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    messageBoxCaption = StringResource.GetString("MsgCapQuestion");
                    if (messageBoxCaption == null)
                        messageBoxCaption = SmartRecoveryMain.Properties.Resources.MsgCapQuestion;

                    message = StringResource.GetString("MsgTxtRestartRequired");
                    if (message == null)
                        message = SmartRecoveryMain.Properties.Resources.MsgTxtRestartRequired;
                                        
                    // This restart prompt appears only after Yes in Manual or Plugin mode. OK in
                    // Manual also triggers TrigSmartRecovery(true) before Util.Shutdown.
                    answer = MessageBox.Show(message, messageBoxCaption,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                    if (answer == System.Windows.Forms.DialogResult.OK)
                    {
                        if (radioButtonManual.Checked)
                        {
                            QuerySetting.TrigSmartRecovery(true);
                        }
                        Util.Shutdown();
                        Application.Exit();
                        // Under Mono, Application.Exit from a dialog ends only the dialog's loop and
                        // leaves the main window's Application.Run waiting, so the process ends here.
                        Environment.Exit(0);
                    }
                }
                else if (answer == System.Windows.Forms.DialogResult.No)
                {;}
            }
            // Reached on every path except the exit above. Without the Set, backgroundApply_DoWork
            // would wait forever and the form would never close.
            UseWaitCursor = false;
            backgroundApplyResetEvent.Set();
        }

        /// <summary>
        /// Posts one progress report, which runs backgroundApply_ProgressChanged on the UI thread,
        /// and then blocks until that handler sets the event. Completion follows and closes the
        /// form.
        /// </summary>
        void backgroundApply_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            worker.ReportProgress(0);

            backgroundApplyResetEvent.WaitOne();        // Wait until user response to the dialog
        }

        /// <summary>
        /// Runs on the UI thread about every two seconds. It reads a fresh disk list and rebuilds
        /// only when the count differs or a disk at the same position has another signature.
        /// Plugging in a USB disk changes the count, say from 2 to 3, and triggers UpdateDiskList.
        /// </summary>
        void backgroundDetectDisk_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            LinkedList<DiskInfo> testDiskInfo = new LinkedList<DiskInfo>();
            Util.GetDiskInfo(ref testDiskInfo);

            try
            {
                if (m_diskInfo.Count != testDiskInfo.Count)
                {
                    UpdateDiskList();
                }
                else
                {
                    for (int i = 0; i < m_diskInfo.Count; i++)
                    {
                        if (m_diskInfo.ElementAt<DiskInfo>(i).signature != testDiskInfo.ElementAt<DiskInfo>(i).signature)
                        {
                            UpdateDiskList();
                            break;
                        }
                    }
                }
            }
            catch
            {
                // A rebuild that failed part way takes the wait cursor back.
                UseWaitCursor = false;
            }

            testDiskInfo.Clear();
            testDiskInfo = null;
        }

        /// <summary>
        /// Checks for cancellation every 50 ms and reports on every 40th pass, so about every 2000
        /// ms plus loop time, while delayCount cycles from 0 to 39. The event is set after the loop
        /// so FormClosing can tell it has ended.
        /// </summary>
        void backgroundDetectDisk_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int delayCount = 0;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                if (delayCount == 0)
                {
                    worker.ReportProgress(0);
                }

                delayCount++;
                delayCount = delayCount % 40;

                Thread.Sleep(50);
            }

            backgroundDetectDiskResetEvent.Set();
        }

        /// <summary>
        /// Runs for each radio whose Checked changes, so one switch may call it for the radio
        /// losing the mark and for the one gaining it. None empties the device and image lists.
        /// Choosing Plugin, or leaving Plugin or None as recorded in m_recoveryMode, rebuilds the
        /// list, because Plugin shows only USB disks and None left it empty. Moving between Auto
        /// and Manual keeps the list.
        /// </summary>
        void radioButtonEvent_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonAuto.Equals(sender) |
                radioButtonManual.Equals(sender) |
                radioButtonNone.Equals(sender) |
                radioButtonPlugin.Equals(sender) 
                )
            {
                if (radioButtonNone.Checked)
                {
                    comboBoxSource.Items.Clear();
                    comboBoxImageFolder.Items.Clear();
                    richTextBoxImageInfo.Clear();
                }
                else if (radioButtonPlugin.Checked || m_recoveryMode == QuerySetting.MxsrRecoveryMode.Plugin ||
                    m_recoveryMode == QuerySetting.MxsrRecoveryMode.None)
                    // Update disk list
                    // None to Plugin need to update
                    UpdateDiskList();

                CheckMode();
            }
        }

        /// <summary>
        /// Auto enables both the condition and source groups; Manual and Plugin enable only the
        /// source group; None disables both. The chosen mode is recorded for the next radio change.
        /// </summary>
        private void CheckMode()
        {
            if (radioButtonAuto.Checked)
            {
                groupBoxAutoCond.Enabled = true;
                groupSource.Enabled = true;
                m_recoveryMode = QuerySetting.MxsrRecoveryMode.Auto;
            }
            else if (radioButtonManual.Checked)
            {
                groupBoxAutoCond.Enabled = false;
                groupSource.Enabled = true;
                m_recoveryMode = QuerySetting.MxsrRecoveryMode.Manual;
            }
            else if (radioButtonPlugin.Checked)
            {
                groupBoxAutoCond.Enabled = false;
                groupSource.Enabled = true;
                m_recoveryMode = QuerySetting.MxsrRecoveryMode.Plugin;
            }
            else if (radioButtonNone.Checked)
            {
                groupBoxAutoCond.Enabled = false;
                groupSource.Enabled = false;
                m_recoveryMode = QuerySetting.MxsrRecoveryMode.None;
            }
        }

        /// <summary>
        /// Rebuilds the device combo and the three parallel lists under thisLock. It excludes the
        /// system disk, keeps only USB disks in Plugin mode, and lists a disk only if one of its
        /// partitions is bootable with a FAT or FAT32 drive letter. All lists are cleared before
        /// refilling so they stay in step with the combo items.
        /// </summary>
        private void UpdateDiskList()
        { 
            bool lockTaken = false;
            try
            {
                Monitor.Enter(thisLock, ref lockTaken);
                
                UseWaitCursor = true;
                // Clear image info, update later
                richTextBoxImageInfo.Clear();
                comboBoxSource.Items.Clear();
                m_deviceNamesList.Clear();
                m_deviceDiskIndexList.Clear();
                m_devicePartIndexList.Clear();

                // Update device information
                Util.GetDiskInfo(ref m_diskInfo);
                Util.GetPartitionInfo(ref m_partInfo);
                Util.GetLogicalInfo(ref m_logicalDiskInfo);

                // Follows the system drive letter to its partition name; the disk holding that
                // partition is left out of the list below.
                string strSystemLogicalDisk = Environment.GetEnvironmentVariable("SystemDrive");
                string sysPartition = Util.LogicalDiskToPartition(strSystemLogicalDisk);
                string sysDiskDrive = Util.DiskDriveToPartition(sysPartition);

                uint sysDiskIndex = 0;
                // Finds the partition whose deviceID matches the system partition. Its diskIndex
                // marks the disk to skip and its position becomes m_sysPartIndex. If none matches,
                // sysDiskIndex stays 0.
                foreach (var part in m_partInfo.Select((val, idx) => new { Index=idx, Value=val }))
                {
                    if (part.Value.deviceID == sysPartition)
                    {
                        sysDiskIndex = part.Value.diskIndex;
                        m_sysPartIndex = part.Index;
                        break;
                    }
                }

                // Iterates with positions because m_sysDiskIndex and m_deviceDiskIndexList store
                // positions in m_diskInfo, which Apply later reads with ElementAt.
                foreach (var disk in m_diskInfo.Select((val, idx) => new { Index = idx, Value = val }))
                {
                    if (disk.Value.index != sysDiskIndex)
                    {
                        // Skip system drive
                        if (radioButtonPlugin.Checked && (disk.Value.interfaceType != "USB"))
                        {
                            // only show USB disk for plugin mode
                            continue;
                        }

                        // Partition numbers 0 to partitions minus 1 are tried, with names built in
                        // the same "Disk #d, Partition #i" form as the partition deviceIDs they
                        // are compared with.
                        LinkedList<string> logicalDisks = new LinkedList<string>();
                        // to let FormatOS can restore
                        for (int i = 0; i < disk.Value.partitions; i++)
                        {
                            // Based on partition to find logical disk, can't use
                            // Win32_LogicalDiskToPartition directly, this can cause
                            // POP haven't pre-assigned logical disk
                            string partition = string.Format("Disk #{0}, Partition #{1}",
                                disk.Value.index, i);
                            // An empty result, a partition without a drive letter, skips the
                            // partition.
                            string logicalDisk = Util.PartitionToLogicalDisk(partition);

                            // Can't find logical disk
                            if (logicalDisk != "")
                            {
                                foreach (var part in m_partInfo.Select((part, idx) => new { Index = idx, Value = part }))
                                {
                                    if (part.Value.deviceID != partition )
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // A partition qualifies only if it is bootable and its
                                        // logical disk is FAT or FAT32. The first match of a disk
                                        // appends one entry to both index lists.
                                        if (!part.Value.bootable)
                                        {
                                            // clear logicalDisk, can't boot from the disk
                                            logicalDisk = "";
                                        }
                                        else
                                        {
                                            // get logical disk information for file system type
                                            foreach (LogicalDiskInfo logicalInfo in m_logicalDiskInfo)
                                            {
                                                if (logicalInfo.deviceID != logicalDisk)
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    // to confirm it is a fat type
                                                    if (logicalInfo.fileSystem == "FAT32" || logicalInfo.fileSystem == "FAT")
                                                    {
                                                        logicalDisks.AddLast(logicalDisk);
                                                        if (logicalDisks.Count == 1)
                                                        {
                                                            m_devicePartIndexList.AddLast (part.Index);
                                                            m_deviceDiskIndexList.AddLast(disk.Index);
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // Stops at the matching partition entry whether or not it
                                        // qualified.
                                        break;
                                    }
                                }
                            }
                        }

                        // All qualifying drive letters of one disk are joined with spaces into a
                        // single combo entry; the first one is the device name.
                        string s = "";
                        // Drive letters E: and F: on a disk with model M produce the item "E: F:
                        // (M)" and the device name "E:".
                        foreach (string ss in logicalDisks)
                        {
                            if (s == "")
                                s += String.Format("{0}",  ss);
                            else
                                s += String.Format(" {0}", ss);
                        }

                        if (s != "")
                        {
                            comboBoxSource.Items.Add(String.Format("{0} ({1})", s, disk.Value.model));
                            m_deviceNamesList.AddLast(logicalDisks.First());
                        }
                    }
                    else
                    {
                        // Remember system disk index for load system setting
                        m_sysDiskIndex = disk.Index;
                    }
                }

                // Selecting item 0 fires the source branch, which reloads the parameters and
                // images. With no devices no event fires, so the image list and info box are
                // cleared here.
                if (comboBoxSource.Items.Count > 0)
                    comboBoxSource.SelectedIndex = 0;
                else
                {
                    comboBoxImageFolder.Items.Clear();
                    richTextBoxImageInfo.Text = "";
                }
                // If an exception skips this line, backgroundDetectDisk_ProgressChanged's catch
                // turns the wait cursor off.
                UseWaitCursor = false;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(thisLock);
            }

        }

        /// <summary>
        /// Shared by both preview buttons; the button's Name picks the sequence. A click while a
        /// sequence plays only cancels it and waits up to ten seconds without starting another, so
        /// a second click acts as stop.
        /// </summary>
        void buttonSuccessPreview_Click(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if (b.Name == buttonFailPreview.Name)
                soundBeep = failBeep;
            else if (b.Name == buttonSuccessPreview.Name)
                soundBeep = successBeep;
            else
                return;

            if (backgroundPlayBeep.IsBusy)
            {
                backgroundPlayBeep.CancelAsync();
                backgroundPlayBeepResetEvent.WaitOne(10000);
            }
            else
            {
                // A beep that ended by itself left the event set; cleared, a later stop waits.
                backgroundPlayBeepResetEvent.Reset();
                backgroundPlayBeep.RunWorkerAsync();
            }
        }

        void buttonFailPreview_Click(object sender, EventArgs e)
        {
            buttonSuccessPreview_Click(sender, e);
        }

        /// <summary>
        /// Plays the sequence pair by pair, checking for cancellation only after each pair, so a
        /// stop takes effect within one pair. MxGeneralIo is then set to Beep(false, 0) and closed
        /// before the event is set, on both the finished and the cancelled path.
        /// </summary>
        void backgroundPlayBeep_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int index = 0;
            MxGeneralIo.Open();

            while (true)
            {
                MxGeneralIo.Beep(true, soundBeep[index++]);
                Thread.Sleep(soundBeep[index++]);
                // After the sixth pair, index is 12, equal to the count, and the loop ends.
                if (index >= soundBeep.Count())
                {
                    break;
                }

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }

            MxGeneralIo.Beep(false, 0);
            MxGeneralIo.Close();

            backgroundPlayBeepResetEvent.Set();
        }

        /// <summary>
        /// When checked, normalizes the period to at least 1 and writes it back, then moves a past
        /// picker value to now plus that many days. The picker is enabled exactly while this box is
        /// checked.
        /// </summary>
        private void checkBoxSelectStartDateTime_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked)
            {
                uint day = 0;
                uint.TryParse(textBoxRecoveryPeriodDay.Text, out day);
                if (day == 0)
                    day = 1;
                textBoxRecoveryPeriodDay.Text = day.ToString();
                if (dateTimePickerNextRecovery.Value < DateTime.Now)
                {
                    dateTimePickerNextRecovery.Value = DateTime.Now.AddDays(
                        Convert.ToDouble(textBoxRecoveryPeriodDay.Text));
                }
                
            }
            dateTimePickerNextRecovery.Enabled = cb.Checked;
        }

        /// <summary>
        /// Turning the period on forces a start date. It normalizes the period, checks the
        /// start-date box (running that box's handler) and moves a past picker forward. It then
        /// disables the start-date box so it cannot be unchecked while the period is on. Turning
        /// the period off enables it again.
        /// </summary>
        private void checkBoxRecoveryPeriod_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked)
            {
                uint day = 0;
                uint.TryParse(textBoxRecoveryPeriodDay.Text, out day);
                if (day == 0)
                    day = 1;
                textBoxRecoveryPeriodDay.Text = day.ToString();
                if (!checkBoxSelectStartDateTime.Checked)
                {
                    checkBoxSelectStartDateTime.Checked = true;
                    if (dateTimePickerNextRecovery.Value < DateTime.Now)
                    {
                        dateTimePickerNextRecovery.Value = DateTime.Now.AddDays(day);
                    }
                }
                checkBoxSelectStartDateTime.Enabled = false;
            }
            else
            {
                checkBoxSelectStartDateTime.Enabled = true;
            }
        }
    }
}
