/*
 * Prepares a disk or partition as a boot volume and fills it from a zip archive, showing progress
 * in a small window. The caller sets the archive and the disk and partition descriptions, then
 * shows the form. Its Load event starts a BackgroundWorker that runs diskpart scripts to get a
 * lettered volume, formats it with fat32format, extracts the archive onto it and then runs
 * syslinux from the extracted files. Progress reaches the UI thread as ProcessBarInfo objects
 * passed through ReportProgress. The worker and the completion handler share errorCode and
 * targetPath; completion sets DialogResult and closes, after which GetDiskVolume returns the drive
 * used.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using Ionic.Zip;
using System.ComponentModel;
using System.Drawing;
using selsaRix;



namespace SmartRecoveryMain
{
	public class FormProcessBackup : Form
	{
		/// <summary>
		/// Worker outcomes other than exceptions. Success stays unless a step sets another value,
		/// and RunWorkerCompleted shows the name of any other value as the error text.
		/// </summary>
		enum ErrorCode{
			Success,
			OutOfVolumeName,
			SearchVolumeTimeout,
			NoFile
		}
		private const int waitProcessTimeout = 5 * 60000;	// wait listed process 5 minutes
		private const int TimeDelay = 15* 1000;			// wait for SCSI mountup

        private BackgroundWorker background;
        /// <summary>
        /// Sum of UncompressedSize over all archive entries, used as the divisor for the extraction
        /// percentage.
        /// </summary>
        private long unCompressTotalSize;
        /// <summary>
        /// Bytes of the entries fully extracted so far; the current entry's partial count is added
        /// on top when reporting.
        /// </summary>
        private long unCompressSize;
        private ErrorCode errorCode = ErrorCode.Success;
		private readonly string fmtFat32Program = "fat32format.exe";
		private readonly string syslinuxProgram = "syslinux.exe";
		private readonly string syslinuxFolder = "/utils/win32";
		/// <summary>
		/// Full path into the Windows system folder, while the two tools above are started by bare
		/// file name.
		/// </summary>
		private string diskpartProgram = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "diskpart.exe");
		/// <summary>
		/// Drive spec such as "E:", or whatever PartitionToLogicalDisk returned. It is set by the
		/// worker and used for formatting, extraction, syslinux and GetDiskVolume.
		/// </summary>
		private string targetPath;
		private string sourceFile;
		private DiskInfo m_diskinfo;
		private PartitionInfo m_partinfo;

		private ProgressBar progressBar;
		private Label labelStatus;
		private IContainer components = null;

		public FormProcessBackup()
		{
			InitializeComponent();
			// Localized captions replace the designer text only when the lookup returns a value;
			// otherwise the defaults from InitializeComponent stay.
			String tmpStr = StringResource.GetString("FormProcessBackup");
			if (null != tmpStr)
				this.Text = tmpStr;
			tmpStr = StringResource.GetString("FormProcessBackupStatusInit");
			if (null != tmpStr)
				labelStatus.Text = tmpStr;
		}

		/// <summary>
		/// These setters must run before the form loads, because Load starts the worker at once.
		/// The worker always reads sourceFile and m_diskinfo, and reads m_partinfo only on the
		/// existing-partition path.
		/// </summary>
		public void SetSourceFile(String file)
		{
			sourceFile = file;
		}

		public void SetDiskinfo(DiskInfo diskinfo)
		{
			m_diskinfo = diskinfo;
		}

		public void SetPartinfo(PartitionInfo partinfo)
		{
			m_partinfo = partinfo;
		}

		public String GetDiskVolume()
		{
			return targetPath;
		}


		private void FormProcessBackup_Load(object sender, EventArgs e)
		{
			// The worker is created and started in Load, so its ProgressChanged and
			// RunWorkerCompleted handlers run on the UI thread that raised Load.
			background = new BackgroundWorker();
			background.WorkerReportsProgress = true;
			background.WorkerSupportsCancellation = true;

			background.DoWork += new DoWorkEventHandler(background_DoWork);
			background.ProgressChanged += new ProgressChangedEventHandler(background_ProgressChanged);
			background.RunWorkerCompleted += new RunWorkerCompletedEventHandler(background_RunWorkerCompleted);
			background.RunWorkerAsync();
		}

		/// <summary>
		/// Finds the lowest drive letter from C upward that no logical disk uses. Each time a
		/// disk's first device-ID character matches the candidate, the candidate advances and the
		/// whole list is scanned again, so list order does not matter. Example: disks C, D and F
		/// give E.
		/// </summary>
		private string GetNextVolumeName()
		{

			bool isfind = false;
			char letter = 'C';

			LinkedList<LogicalDiskInfo> infos = new LinkedList<LogicalDiskInfo>();
			Util.GetLogicalInfo(ref infos);
			do
			{
				isfind = false;
				foreach (LogicalDiskInfo info in infos)
				{
					if (info.deviceID[0].ToString() == letter.ToString())
					{
						// was returned, insert next candidate
						isfind = true;
						letter++;
						break;
					}
				}
			} while (isfind);

			infos.Clear();
			infos = null;

			// Incrementing past 'Z' gives '[', which sorts above 'Z'; this case yields an empty
			// string.
			if (letter > 'Z')
				return "";

			return letter.ToString();
		}

		/// <summary>
		/// Polls the logical disks up to ten times, one second apart, for one whose device ID
		/// starts with the first character of letter; the match is case-sensitive. It then waits
		/// three more seconds whether or not it found one, so a miss costs about thirteen seconds.
		/// </summary>
		bool findDiskLetter(String letter)
		{
			bool isFind = false;
			LinkedList<LogicalDiskInfo> infos = new LinkedList<LogicalDiskInfo>();
			// repeat 10 times
			for (int i = 0; i < 10; i++)
			{
				Util.GetLogicalInfo(ref infos);

				foreach (LogicalDiskInfo info in infos)
				{
					System.Console.WriteLine(String.Format("{0}={1}", info.deviceID[0], letter[0]));
					if (info.deviceID[0] == letter[0])
					{
						isFind = true;
						break;
					}
				}

				if (isFind)
				{
					break;
				}
				Thread.Sleep(1000);
			}

			Thread.Sleep(3000);

			infos.Clear();
			infos = null;
			return isFind;
		}

		/// <summary>
		/// Waits up to `wait` milliseconds and kills the process on timeout. Exit codes are not
		/// checked, so a tool that ran and failed is only detected by later steps; one that could
		/// not be started ends the preparation.
		/// </summary>
		private void CreateProcess(ProcessStartInfo startInfo, int wait)
		{
			using (Process proc = new Process())
			{

				try
				{
					proc.StartInfo = startInfo;
					proc.Start();
					if(!proc.WaitForExit(wait))
                    {
						proc.Kill();
                    }
					proc.Close();
				}
				catch
				{
					MessageBox.Show("ERR");
					// The step failed: the worker stops and RunWorkerCompleted reports it.
					throw;
				}
			}
		}

		/// <summary>
		/// Message carried by ReportProgress. A msgtype of 0 holds plain status text; 1 holds a zip
		/// event whose type tells ProgressChanged whether to update the label or the bar.
		/// </summary>
		class ProcessBarInfo{
			public int msgtype;
			public ZipProgressEventType zipProgressEventType;
			public string infomsg;
		}

		private void background_DoWork(object sender, DoWorkEventArgs e)
		{
			ProcessBarInfo pinfo = new ProcessBarInfo();
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			// set message

			pinfo.msgtype = 0;
			pinfo.infomsg = StringResource.GetString("CmmStrFormating");
			if (null == pinfo.infomsg)
				pinfo.infomsg = Properties.Resources.CmmStrFormating;
			background.ReportProgress(0, pinfo);

			// A single script file is overwritten before every diskpart run, so each run sees only
			// its own commands.
			String scriptFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dskpart.txt");
			String scriptContent = "";

			// no partitions or removable interface: clean the whole disk and create one partition
			if (m_diskinfo.partitions == 0 || m_diskinfo.interfaceType == "USB" || m_diskinfo.interfaceType == "SCSI")
			{
				// The letter is chosen once, and every retry assigns the same letter.
				String nextVolume = GetNextVolumeName();
				if (nextVolume == "")
				{
					errorCode = ErrorCode.OutOfVolumeName;
					return;
				}

				// Up to five attempts. Each attempt cleans and formats the disk again, then
				// assigns the letter in a separate diskpart run. If findDiskLetter never sees the
				// letter, errorCode stays SearchVolumeTimeout and the worker returns.
				for (int i = 0; i < 5; i++)
				{
					scriptContent = "select disk " + m_diskinfo.index + Environment.NewLine +
						"clean" + Environment.NewLine +
						"create partition primary" + Environment.NewLine +
						"select partition 1" + Environment.NewLine +
						"active" + Environment.NewLine +
						"format fs=ntfs quick" + Environment.NewLine +
						"exit" + Environment.NewLine;
					File.WriteAllText(scriptFile, scriptContent);

					startInfo.FileName = diskpartProgram;
					startInfo.Arguments = "/s \"" + scriptFile + "\"";
					// Ten minutes here rather than waitProcessTimeout, because this script cleans
					// and formats the disk.
					CreateProcess(startInfo, 10 * 60000);		// 10 minutes

					scriptContent = "select disk " + m_diskinfo.index + Environment.NewLine +
						"select partition 1" + Environment.NewLine +
						"assign letter=" + nextVolume + Environment.NewLine +
						"exit" + Environment.NewLine;
					File.WriteAllText(scriptFile, scriptContent);

					startInfo.FileName = diskpartProgram;
					startInfo.Arguments = "/s \"" + scriptFile + "\"";
					CreateProcess(startInfo, waitProcessTimeout);

					if (findDiskLetter(nextVolume))
					{
						targetPath = nextVolume + ":";
						errorCode = ErrorCode.Success;
						break;
					}

					errorCode = ErrorCode.SearchVolumeTimeout;

				}

				if (errorCode != ErrorCode.Success)
				{
					return;
				}
			}
			else
			{
				String volume = Util.PartitionToLogicalDisk(string.Format("Disk #{0}, Partition #{1}", m_partinfo.diskIndex, m_partinfo.index));
				// An empty result is taken to mean the partition has no drive letter, which sends
				// it to the format-and-assign branch below.
				if (volume != "")
				{
					targetPath = volume;
					// A partition that already has a letter is not formatted by diskpart here; it
					// is only marked active when it is not already bootable.
					if (!m_partinfo.bootable)
					{
						// diskpart numbers partitions from 1, while index goes unchanged into the
						// "Partition #" string above, so 1 is added here.
						scriptContent = "select disk " + m_partinfo.diskIndex + Environment.NewLine +
							"select partition " + (m_partinfo.index + 1) + Environment.NewLine +
							"active" + Environment.NewLine +
							"exit" + Environment.NewLine;
						File.WriteAllText(scriptFile, scriptContent);

						startInfo.FileName = diskpartProgram;
						startInfo.Arguments = "/s \"" + scriptFile + "\"";
						CreateProcess(startInfo, waitProcessTimeout);
					}

				}
				else
				{
					String nextVolume = GetNextVolumeName();
					if (nextVolume == "")
					{
						errorCode = ErrorCode.OutOfVolumeName;
						return;
					}

					// Same retry pattern as the whole-disk branch, but a single script activates,
					// quick-formats and assigns the letter.
					for (int i = 0; i < 5; i++)
					{
						scriptContent = "select disk " + m_partinfo.diskIndex + Environment.NewLine +
							"select partition " + (m_partinfo.index + 1) + Environment.NewLine +
							"active" + Environment.NewLine +
							"format fs=ntfs quick" + Environment.NewLine +
							"assign letter=" + nextVolume + Environment.NewLine +
							"exit" + Environment.NewLine;
						File.WriteAllText(scriptFile, scriptContent);
						startInfo.FileName = diskpartProgram;
						startInfo.Arguments = "/s \"" + scriptFile + "\"";
						CreateProcess(startInfo, waitProcessTimeout);

						if (findDiskLetter(nextVolume))
						{
							targetPath = nextVolume + ":";
							errorCode = ErrorCode.Success;
							break;
						}
						else
						{
							errorCode = ErrorCode.SearchVolumeTimeout;
						}
					}
					if (errorCode != ErrorCode.Success)
						return;

				}
			}
			// Every branch that reaches this point reformats the target as FAT32, including
			// volumes diskpart just formatted as NTFS and partitions that already had a letter.
			startInfo.FileName = fmtFat32Program;
			startInfo.Arguments = string.Format("-y {0}", targetPath);
			CreateProcess(startInfo, 10 * 60000);

			unCompressSize = 0;
			unCompressTotalSize = 0;

			// The total is summed before extraction so the progress handler can turn byte counts
			// into percentages. Exceptions from reading or extracting are not caught here and
			// arrive in e.Error.
			using (ZipFile zip = ZipFile.Read(sourceFile))
			{
				foreach (ZipEntry el in zip.Entries)
				{
					unCompressTotalSize += el.UncompressedSize;
				}

				zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
				zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);

				// ExtractAll raises the progress events on this worker thread, so MakeMBR also
				// runs here before the worker finishes.
				zip.ExtractAll(targetPath + "/", ExtractExistingFileAction.OverwriteSilently);
			}
		}

		void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
		{
			ProcessBarInfo pinfo;

            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractAll)
            {
				pinfo = new ProcessBarInfo();
				pinfo.msgtype = 1;
				pinfo.zipProgressEventType = e.EventType;
				pinfo.infomsg = e.ExtractLocation;
				background.ReportProgress(0, pinfo);
			}

			if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
				pinfo = new ProcessBarInfo();
				pinfo.zipProgressEventType = e.EventType;
				pinfo.msgtype = 1;
				String copyfileStrInfo = StringResource.GetString("CmmStrCopyingFileTo");
				if (null == copyfileStrInfo) copyfileStrInfo = Properties.Resources.CmmStrCopyingFileTo;
				pinfo.infomsg = string.Format(copyfileStrInfo, e.CurrentEntry.FileName, e.ExtractLocation);
				background.ReportProgress(0, pinfo);
            }


            if (e.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
            {
				pinfo = new ProcessBarInfo();
				pinfo.msgtype = 1;
				pinfo.zipProgressEventType = e.EventType;
                // Percentage over the whole archive: finished entries plus bytes written of the
                // current one. Example: a total of 1000, 400 finished and 100 written gives (400 +
                // 100) * 100 / 1000 = 50. The arithmetic is done in long before the cast.
                background.ReportProgress((int)(((unCompressSize + e.BytesTransferred) * 100) / unCompressTotalSize), pinfo);

                // An entry's size joins the finished total only when its last chunk arrives, so
                // its bytes are not counted twice.
                if (e.BytesTransferred == e.TotalBytesToTransfer)
                    unCompressSize += e.TotalBytesToTransfer;
            }

			// syslinux is run only after all entries are on the volume, because it is taken from
			// the extracted files.
			if (e.EventType == ZipProgressEventType.Extracting_AfterExtractAll)
			{
				MakeMBR();
			}
		}

		/// <summary>
		/// Runs syslinux.exe from the extracted utils/win32 folder against the target volume,
		/// waiting TimeDelay first on SCSI disks. If the tool is missing, errorCode becomes NoFile,
		/// which RunWorkerCompleted reports as an error even though extraction succeeded.
		/// </summary>
		private void MakeMBR()
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();

			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			if(m_diskinfo.interfaceType == "SCSI")
            {
				System.Threading.Thread.Sleep(TimeDelay);
			}

			//Procedure to make MBR (a full path: Mono finds no program by a drive-relative one)
			startInfo.FileName = Path.GetFullPath(targetPath + syslinuxFolder + "/" + syslinuxProgram);
			startInfo.Arguments = "-m -a -f -i " + targetPath;
			if(File.Exists(startInfo.FileName))
            {
				CreateProcess(startInfo, waitProcessTimeout);
			}
            else
            {
				MessageBox.Show("Command not find");
				errorCode = ErrorCode.NoFile;
            }
		}

		/// <summary>
		/// msgtype 0 and BeforeExtractEntry messages replace the status text, and EntryBytesWritten
		/// moves the bar. Other zip events in msgtype 1 change nothing on screen.
		/// </summary>
		void background_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProcessBarInfo pinfo = e.UserState as ProcessBarInfo;
			if(pinfo.msgtype == 0)
            {
				labelStatus.Text = pinfo.infomsg;
            }else if(pinfo.msgtype == 1)
            {
				if(pinfo.zipProgressEventType == ZipProgressEventType.Extracting_BeforeExtractEntry)
                {
					labelStatus.Text = pinfo.infomsg;
				}
                else if (pinfo.zipProgressEventType == ZipProgressEventType.Extracting_EntryBytesWritten)
                {
					progressBar.Value = e.ProgressPercentage;
				}
			}
		}

		void background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The diskpart and letter stage and a missing boot tool set errorCode. Exceptions
			// thrown by the worker, such as a missing or broken archive, reach e.Error.
			if (e.Error != null || errorCode != ErrorCode.Success)
			{
				string msg = e.Error != null ? e.Error.Message : errorCode.ToString();
				String tstr = StringResource.GetString("MsgCapError");
				if (null == tstr) tstr = Properties.Resources.MsgCapError;
				MessageBox.Show(msg, tstr, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = System.Windows.Forms.DialogResult.Abort;
			}
			else
			{
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}

			// The form shows no control box, so this call is what ends the dialog and returns
			// DialogResult to the caller.
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the bar and the status label. ControlBox off, TopMost and the wait cursor keep
		/// the window in front while the worker runs, and the Load handler wired at the end starts
		/// the work.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new ProgressBar();
			this.labelStatus = new Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new Point(13, 14);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(449, 25);
			this.progressBar.Step = 1;
			this.progressBar.Style = ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 0;
			this.progressBar.UseWaitCursor = true;
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelStatus.Location = new Point(10, 54);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new Size(77, 16);
			this.labelStatus.TabIndex = 1;
			this.labelStatus.Text = "Initializing...";
			this.labelStatus.UseWaitCursor = true;
			// 
			// FormProcessBackup
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(566, 159);
			this.ControlBox = false;
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "FormProcessBackup";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Prepare backup system files";
			this.TopMost = true;
			this.UseWaitCursor = true;
			this.Load += new EventHandler(this.FormProcessBackup_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
