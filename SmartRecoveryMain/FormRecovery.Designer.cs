namespace SmartRecoveryMain
{
    partial class FormRecovery
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonStartRecovery = new System.Windows.Forms.Button();
            this.groupOption = new System.Windows.Forms.GroupBox();
            this.buttonFailPreview = new System.Windows.Forms.Button();
            this.buttonSuccessPreview = new System.Windows.Forms.Button();
            this.checkBoxBeep = new System.Windows.Forms.CheckBox();
            this.groupSource = new System.Windows.Forms.GroupBox();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.richTextBoxImageInfo = new System.Windows.Forms.RichTextBox();
            this.comboBoxImageFolder = new System.Windows.Forms.ComboBox();
            this.labelSelectFolderFile = new System.Windows.Forms.Label();
            this.labelSourceInfo = new System.Windows.Forms.Label();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.groupBoxRecoveryMethod = new System.Windows.Forms.GroupBox();
            this.radioButtonNone = new System.Windows.Forms.RadioButton();
            this.radioButtonPlugin = new System.Windows.Forms.RadioButton();
            this.radioButtonManual = new System.Windows.Forms.RadioButton();
            this.radioButtonAuto = new System.Windows.Forms.RadioButton();
            this.groupBoxAutoCond = new System.Windows.Forms.GroupBox();
            this.checkBoxSelectStartDateTime = new System.Windows.Forms.CheckBox();
            this.textBoxBootFailCount = new System.Windows.Forms.TextBox();
            this.labelBootFailCount = new System.Windows.Forms.Label();
            this.textBoxLastBootTime = new System.Windows.Forms.TextBox();
            this.labelLastBootTime = new System.Windows.Forms.Label();
            this.dateTimePickerNextRecovery = new System.Windows.Forms.DateTimePicker();
            this.textBoxRecoveryPeriodDay = new System.Windows.Forms.TextBox();
            this.checkBoxRecoveryPeriod = new System.Windows.Forms.CheckBox();
            this.textBoxRecoveryRetry = new System.Windows.Forms.TextBox();
            this.textBoxBootFailTimeout = new System.Windows.Forms.TextBox();
            this.labelRecoveryRetry = new System.Windows.Forms.Label();
            this.labelBootFailTimeout = new System.Windows.Forms.Label();
            this.toolTipRecovery = new System.Windows.Forms.ToolTip(this.components);
            this.groupOption.SuspendLayout();
            this.groupSource.SuspendLayout();
            this.groupBoxRecoveryMethod.SuspendLayout();
            this.groupBoxAutoCond.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStartRecovery
            // 
            this.buttonStartRecovery.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartRecovery.Location = new System.Drawing.Point(386, 323);
            this.buttonStartRecovery.Name = "buttonStartRecovery";
            this.buttonStartRecovery.Size = new System.Drawing.Size(181, 40);
            this.buttonStartRecovery.TabIndex = 15;
            this.buttonStartRecovery.Text = "Apply";
            this.buttonStartRecovery.UseVisualStyleBackColor = true;
            // 
            // groupOption
            // 
            this.groupOption.Controls.Add(this.buttonFailPreview);
            this.groupOption.Controls.Add(this.buttonSuccessPreview);
            this.groupOption.Controls.Add(this.checkBoxBeep);
            this.groupOption.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupOption.Location = new System.Drawing.Point(314, 250);
            this.groupOption.Name = "groupOption";
            this.groupOption.Size = new System.Drawing.Size(321, 67);
            this.groupOption.TabIndex = 14;
            this.groupOption.TabStop = false;
            this.groupOption.Text = "Option";
            // 
            // buttonFailPreview
            // 
            this.buttonFailPreview.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonFailPreview.Location = new System.Drawing.Point(243, 40);
            this.buttonFailPreview.Name = "buttonFailPreview";
            this.buttonFailPreview.Size = new System.Drawing.Size(72, 23);
            this.buttonFailPreview.TabIndex = 2;
            this.buttonFailPreview.Text = "Fail";
            this.buttonFailPreview.UseVisualStyleBackColor = true;
            this.buttonFailPreview.Click += new System.EventHandler(this.buttonFailPreview_Click);
            // 
            // buttonSuccessPreview
            // 
            this.buttonSuccessPreview.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSuccessPreview.Location = new System.Drawing.Point(243, 11);
            this.buttonSuccessPreview.Name = "buttonSuccessPreview";
            this.buttonSuccessPreview.Size = new System.Drawing.Size(72, 23);
            this.buttonSuccessPreview.TabIndex = 1;
            this.buttonSuccessPreview.Text = "Success";
            this.buttonSuccessPreview.UseVisualStyleBackColor = true;
            this.buttonSuccessPreview.Click += new System.EventHandler(this.buttonSuccessPreview_Click);
            // 
            // checkBoxBeep
            // 
            this.checkBoxBeep.AutoSize = true;
            this.checkBoxBeep.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxBeep.Location = new System.Drawing.Point(7, 29);
            this.checkBoxBeep.Name = "checkBoxBeep";
            this.checkBoxBeep.Size = new System.Drawing.Size(219, 19);
            this.checkBoxBeep.TabIndex = 0;
            this.checkBoxBeep.Text = "Beep when recovery success or fail";
            this.checkBoxBeep.UseVisualStyleBackColor = true;
            // 
            // groupSource
            // 
            this.groupSource.Controls.Add(this.buttonDelete);
            this.groupSource.Controls.Add(this.richTextBoxImageInfo);
            this.groupSource.Controls.Add(this.comboBoxImageFolder);
            this.groupSource.Controls.Add(this.labelSelectFolderFile);
            this.groupSource.Controls.Add(this.labelSourceInfo);
            this.groupSource.Controls.Add(this.comboBoxSource);
            this.groupSource.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupSource.Location = new System.Drawing.Point(314, 13);
            this.groupSource.Name = "groupSource";
            this.groupSource.Size = new System.Drawing.Size(321, 231);
            this.groupSource.TabIndex = 12;
            this.groupSource.TabStop = false;
            this.groupSource.Text = "Source";
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(259, 80);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(55, 23);
            this.buttonDelete.TabIndex = 5;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            // 
            // richTextBoxImageInfo
            // 
            this.richTextBoxImageInfo.BackColor = System.Drawing.Color.White;
            this.richTextBoxImageInfo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBoxImageInfo.Location = new System.Drawing.Point(6, 109);
            this.richTextBoxImageInfo.Name = "richTextBoxImageInfo";
            this.richTextBoxImageInfo.ReadOnly = true;
            this.richTextBoxImageInfo.Size = new System.Drawing.Size(309, 116);
            this.richTextBoxImageInfo.TabIndex = 4;
            this.richTextBoxImageInfo.Text = "";
            // 
            // comboBoxImageFolder
            // 
            this.comboBoxImageFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxImageFolder.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxImageFolder.FormattingEnabled = true;
            this.comboBoxImageFolder.Location = new System.Drawing.Point(5, 80);
            this.comboBoxImageFolder.Name = "comboBoxImageFolder";
            this.comboBoxImageFolder.Size = new System.Drawing.Size(248, 23);
            this.comboBoxImageFolder.TabIndex = 3;
            // 
            // labelSelectFolderFile
            // 
            this.labelSelectFolderFile.AutoSize = true;
            this.labelSelectFolderFile.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectFolderFile.Location = new System.Drawing.Point(7, 62);
            this.labelSelectFolderFile.Name = "labelSelectFolderFile";
            this.labelSelectFolderFile.Size = new System.Drawing.Size(102, 15);
            this.labelSelectFolderFile.TabIndex = 2;
            this.labelSelectFolderFile.Text = "Select Folder File";
            // 
            // labelSourceInfo
            // 
            this.labelSourceInfo.AutoSize = true;
            this.labelSourceInfo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSourceInfo.Location = new System.Drawing.Point(7, 18);
            this.labelSourceInfo.Name = "labelSourceInfo";
            this.labelSourceInfo.Size = new System.Drawing.Size(44, 15);
            this.labelSourceInfo.TabIndex = 1;
            this.labelSourceInfo.Text = "Device";
            // 
            // comboBoxSource
            // 
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxSource.FormattingEnabled = true;
            this.comboBoxSource.Location = new System.Drawing.Point(6, 36);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(309, 23);
            this.comboBoxSource.TabIndex = 0;
            // 
            // groupBoxRecoveryMethod
            // 
            this.groupBoxRecoveryMethod.Controls.Add(this.radioButtonNone);
            this.groupBoxRecoveryMethod.Controls.Add(this.radioButtonPlugin);
            this.groupBoxRecoveryMethod.Controls.Add(this.radioButtonManual);
            this.groupBoxRecoveryMethod.Controls.Add(this.radioButtonAuto);
            this.groupBoxRecoveryMethod.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxRecoveryMethod.Location = new System.Drawing.Point(12, 13);
            this.groupBoxRecoveryMethod.Name = "groupBoxRecoveryMethod";
            this.groupBoxRecoveryMethod.Size = new System.Drawing.Size(296, 123);
            this.groupBoxRecoveryMethod.TabIndex = 16;
            this.groupBoxRecoveryMethod.TabStop = false;
            this.groupBoxRecoveryMethod.Text = "Recovery Method";
            // 
            // radioButtonNone
            // 
            this.radioButtonNone.AutoSize = true;
            this.radioButtonNone.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonNone.Location = new System.Drawing.Point(6, 95);
            this.radioButtonNone.Name = "radioButtonNone";
            this.radioButtonNone.Size = new System.Drawing.Size(55, 19);
            this.radioButtonNone.TabIndex = 3;
            this.radioButtonNone.TabStop = true;
            this.radioButtonNone.Text = "None";
            this.radioButtonNone.UseVisualStyleBackColor = true;
            // 
            // radioButtonPlugin
            // 
            this.radioButtonPlugin.AutoSize = true;
            this.radioButtonPlugin.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonPlugin.Location = new System.Drawing.Point(6, 20);
            this.radioButtonPlugin.Name = "radioButtonPlugin";
            this.radioButtonPlugin.Size = new System.Drawing.Size(164, 19);
            this.radioButtonPlugin.TabIndex = 2;
            this.radioButtonPlugin.TabStop = true;
            this.radioButtonPlugin.Text = "Portable Device Recovery";
            this.radioButtonPlugin.UseVisualStyleBackColor = true;
            // 
            // radioButtonManual
            // 
            this.radioButtonManual.AutoSize = true;
            this.radioButtonManual.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonManual.Location = new System.Drawing.Point(6, 70);
            this.radioButtonManual.Name = "radioButtonManual";
            this.radioButtonManual.Size = new System.Drawing.Size(118, 19);
            this.radioButtonManual.TabIndex = 1;
            this.radioButtonManual.TabStop = true;
            this.radioButtonManual.Text = "Manual Recovery";
            this.radioButtonManual.UseVisualStyleBackColor = true;
            // 
            // radioButtonAuto
            // 
            this.radioButtonAuto.AutoSize = true;
            this.radioButtonAuto.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonAuto.Location = new System.Drawing.Point(6, 45);
            this.radioButtonAuto.Name = "radioButtonAuto";
            this.radioButtonAuto.Size = new System.Drawing.Size(102, 19);
            this.radioButtonAuto.TabIndex = 0;
            this.radioButtonAuto.TabStop = true;
            this.radioButtonAuto.Text = "Auto Recovery";
            this.radioButtonAuto.UseVisualStyleBackColor = true;
            // 
            // groupBoxAutoCond
            // 
            this.groupBoxAutoCond.Controls.Add(this.checkBoxSelectStartDateTime);
            this.groupBoxAutoCond.Controls.Add(this.textBoxBootFailCount);
            this.groupBoxAutoCond.Controls.Add(this.labelBootFailCount);
            this.groupBoxAutoCond.Controls.Add(this.textBoxLastBootTime);
            this.groupBoxAutoCond.Controls.Add(this.labelLastBootTime);
            this.groupBoxAutoCond.Controls.Add(this.dateTimePickerNextRecovery);
            this.groupBoxAutoCond.Controls.Add(this.textBoxRecoveryPeriodDay);
            this.groupBoxAutoCond.Controls.Add(this.checkBoxRecoveryPeriod);
            this.groupBoxAutoCond.Controls.Add(this.textBoxRecoveryRetry);
            this.groupBoxAutoCond.Controls.Add(this.textBoxBootFailTimeout);
            this.groupBoxAutoCond.Controls.Add(this.labelRecoveryRetry);
            this.groupBoxAutoCond.Controls.Add(this.labelBootFailTimeout);
            this.groupBoxAutoCond.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxAutoCond.Location = new System.Drawing.Point(13, 142);
            this.groupBoxAutoCond.Name = "groupBoxAutoCond";
            this.groupBoxAutoCond.Size = new System.Drawing.Size(295, 221);
            this.groupBoxAutoCond.TabIndex = 17;
            this.groupBoxAutoCond.TabStop = false;
            this.groupBoxAutoCond.Text = "Auto Recovery Condition";
            // 
            // checkBoxSelectStartDateTime
            // 
            this.checkBoxSelectStartDateTime.AutoSize = true;
            this.checkBoxSelectStartDateTime.Location = new System.Drawing.Point(10, 162);
            this.checkBoxSelectStartDateTime.Name = "checkBoxSelectStartDateTime";
            this.checkBoxSelectStartDateTime.Size = new System.Drawing.Size(152, 19);
            this.checkBoxSelectStartDateTime.TabIndex = 12;
            this.checkBoxSelectStartDateTime.Text = "Next recovery date/time";
            this.checkBoxSelectStartDateTime.UseVisualStyleBackColor = true;
            this.checkBoxSelectStartDateTime.CheckedChanged += new System.EventHandler(this.checkBoxSelectStartDateTime_CheckedChanged);
            // 
            // textBoxBootFailCount
            // 
            this.textBoxBootFailCount.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxBootFailCount.Location = new System.Drawing.Point(249, 99);
            this.textBoxBootFailCount.MaxLength = 1;
            this.textBoxBootFailCount.Name = "textBoxBootFailCount";
            this.textBoxBootFailCount.Size = new System.Drawing.Size(40, 21);
            this.textBoxBootFailCount.TabIndex = 10;
            // 
            // labelBootFailCount
            // 
            this.labelBootFailCount.AutoSize = true;
            this.labelBootFailCount.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBootFailCount.Location = new System.Drawing.Point(8, 102);
            this.labelBootFailCount.Name = "labelBootFailCount";
            this.labelBootFailCount.Size = new System.Drawing.Size(84, 15);
            this.labelBootFailCount.TabIndex = 9;
            this.labelBootFailCount.Text = "Boot fail count";
            // 
            // textBoxLastBootTime
            // 
            this.textBoxLastBootTime.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxLastBootTime.Location = new System.Drawing.Point(249, 15);
            this.textBoxLastBootTime.Name = "textBoxLastBootTime";
            this.textBoxLastBootTime.ReadOnly = true;
            this.textBoxLastBootTime.Size = new System.Drawing.Size(40, 21);
            this.textBoxLastBootTime.TabIndex = 8;
            // 
            // labelLastBootTime
            // 
            this.labelLastBootTime.AutoSize = true;
            this.labelLastBootTime.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLastBootTime.Location = new System.Drawing.Point(8, 18);
            this.labelLastBootTime.Name = "labelLastBootTime";
            this.labelLastBootTime.Size = new System.Drawing.Size(134, 15);
            this.labelLastBootTime.TabIndex = 7;
            this.labelLastBootTime.Text = "Last boot time (minute)";
            // 
            // dateTimePickerNextRecovery
            // 
            this.dateTimePickerNextRecovery.CustomFormat = "yyyy/MM/dd HH:mm:ss";
            this.dateTimePickerNextRecovery.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dateTimePickerNextRecovery.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerNextRecovery.Location = new System.Drawing.Point(10, 187);
            this.dateTimePickerNextRecovery.Name = "dateTimePickerNextRecovery";
            this.dateTimePickerNextRecovery.Size = new System.Drawing.Size(184, 21);
            this.dateTimePickerNextRecovery.TabIndex = 6;
            // 
            // textBoxRecoveryPeriodDay
            // 
            this.textBoxRecoveryPeriodDay.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxRecoveryPeriodDay.Location = new System.Drawing.Point(249, 127);
            this.textBoxRecoveryPeriodDay.MaxLength = 4;
            this.textBoxRecoveryPeriodDay.Name = "textBoxRecoveryPeriodDay";
            this.textBoxRecoveryPeriodDay.Size = new System.Drawing.Size(40, 21);
            this.textBoxRecoveryPeriodDay.TabIndex = 5;
            // 
            // checkBoxRecoveryPeriod
            // 
            this.checkBoxRecoveryPeriod.AutoSize = true;
            this.checkBoxRecoveryPeriod.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBoxRecoveryPeriod.Location = new System.Drawing.Point(10, 130);
            this.checkBoxRecoveryPeriod.Name = "checkBoxRecoveryPeriod";
            this.checkBoxRecoveryPeriod.Size = new System.Drawing.Size(145, 19);
            this.checkBoxRecoveryPeriod.TabIndex = 4;
            this.checkBoxRecoveryPeriod.Text = "Recovery Period (day)";
            this.checkBoxRecoveryPeriod.UseVisualStyleBackColor = true;
            this.checkBoxRecoveryPeriod.CheckedChanged += new System.EventHandler(this.checkBoxRecoveryPeriod_CheckedChanged);
            // 
            // textBoxRecoveryRetry
            // 
            this.textBoxRecoveryRetry.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxRecoveryRetry.Location = new System.Drawing.Point(249, 71);
            this.textBoxRecoveryRetry.MaxLength = 1;
            this.textBoxRecoveryRetry.Name = "textBoxRecoveryRetry";
            this.textBoxRecoveryRetry.Size = new System.Drawing.Size(40, 21);
            this.textBoxRecoveryRetry.TabIndex = 3;
            // 
            // textBoxBootFailTimeout
            // 
            this.textBoxBootFailTimeout.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxBootFailTimeout.Location = new System.Drawing.Point(249, 43);
            this.textBoxBootFailTimeout.MaxLength = 2;
            this.textBoxBootFailTimeout.Name = "textBoxBootFailTimeout";
            this.textBoxBootFailTimeout.Size = new System.Drawing.Size(40, 21);
            this.textBoxBootFailTimeout.TabIndex = 2;
            // 
            // labelRecoveryRetry
            // 
            this.labelRecoveryRetry.AutoSize = true;
            this.labelRecoveryRetry.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRecoveryRetry.Location = new System.Drawing.Point(8, 74);
            this.labelRecoveryRetry.Name = "labelRecoveryRetry";
            this.labelRecoveryRetry.Size = new System.Drawing.Size(149, 15);
            this.labelRecoveryRetry.TabIndex = 1;
            this.labelRecoveryRetry.Text = "Recovery retry times (Max)";
            // 
            // labelBootFailTimeout
            // 
            this.labelBootFailTimeout.AutoSize = true;
            this.labelBootFailTimeout.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelBootFailTimeout.Location = new System.Drawing.Point(8, 46);
            this.labelBootFailTimeout.Name = "labelBootFailTimeout";
            this.labelBootFailTimeout.Size = new System.Drawing.Size(144, 15);
            this.labelBootFailTimeout.TabIndex = 0;
            this.labelBootFailTimeout.Text = "Boot fail timeout (minute)";
            // 
            // toolTipRecovery
            // 
            this.toolTipRecovery.AutomaticDelay = 100;
            this.toolTipRecovery.AutoPopDelay = 32000;
            this.toolTipRecovery.BackColor = System.Drawing.Color.LightYellow;
            this.toolTipRecovery.InitialDelay = 100;
            this.toolTipRecovery.OwnerDraw = true;
            this.toolTipRecovery.ReshowDelay = 100;
            // 
            // FormRecovery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(646, 375);
            this.Controls.Add(this.groupBoxAutoCond);
            this.Controls.Add(this.groupBoxRecoveryMethod);
            this.Controls.Add(this.buttonStartRecovery);
            this.Controls.Add(this.groupOption);
            this.Controls.Add(this.groupSource);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRecovery";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MXsr Recovery";
            this.Load += new System.EventHandler(this.FormRecovery_Load);
            this.groupOption.ResumeLayout(false);
            this.groupOption.PerformLayout();
            this.groupSource.ResumeLayout(false);
            this.groupSource.PerformLayout();
            this.groupBoxRecoveryMethod.ResumeLayout(false);
            this.groupBoxRecoveryMethod.PerformLayout();
            this.groupBoxAutoCond.ResumeLayout(false);
            this.groupBoxAutoCond.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button buttonStartRecovery;
        private System.Windows.Forms.GroupBox groupOption;
        private System.Windows.Forms.CheckBox checkBoxBeep;
        private System.Windows.Forms.GroupBox groupSource;
        private System.Windows.Forms.Label labelSourceInfo;
        private System.Windows.Forms.ComboBox comboBoxSource;
        private System.Windows.Forms.GroupBox groupBoxRecoveryMethod;
        private System.Windows.Forms.RadioButton radioButtonPlugin;
        private System.Windows.Forms.RadioButton radioButtonManual;
        private System.Windows.Forms.RadioButton radioButtonAuto;
        private System.Windows.Forms.GroupBox groupBoxAutoCond;
        private System.Windows.Forms.DateTimePicker dateTimePickerNextRecovery;
        private System.Windows.Forms.TextBox textBoxRecoveryPeriodDay;
        private System.Windows.Forms.CheckBox checkBoxRecoveryPeriod;
        private System.Windows.Forms.TextBox textBoxRecoveryRetry;
        private System.Windows.Forms.TextBox textBoxBootFailTimeout;
        private System.Windows.Forms.Label labelRecoveryRetry;
        private System.Windows.Forms.Label labelBootFailTimeout;
        private System.Windows.Forms.RadioButton radioButtonNone;
        private System.Windows.Forms.TextBox textBoxLastBootTime;
        private System.Windows.Forms.Label labelLastBootTime;
        private System.Windows.Forms.Button buttonSuccessPreview;
        private System.Windows.Forms.TextBox textBoxBootFailCount;
        private System.Windows.Forms.Label labelBootFailCount;
        private System.Windows.Forms.RichTextBox richTextBoxImageInfo;
        private System.Windows.Forms.ComboBox comboBoxImageFolder;
        private System.Windows.Forms.Label labelSelectFolderFile;
        private System.Windows.Forms.ToolTip toolTipRecovery;
        private System.Windows.Forms.Button buttonFailPreview;
        private System.Windows.Forms.CheckBox checkBoxSelectStartDateTime;
        private System.Windows.Forms.Button buttonDelete;
    }
}
