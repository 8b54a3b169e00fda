namespace SmartRecoveryMain
{
    partial class FormBackup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.groupImageInfo = new System.Windows.Forms.GroupBox();
            this.labelImageDesc = new System.Windows.Forms.Label();
            this.richTextBoxImageDescription = new System.Windows.Forms.RichTextBox();
            this.labelBuildId = new System.Windows.Forms.Label();
            this.labelFolderName = new System.Windows.Forms.Label();
            this.textBoxBuildId = new System.Windows.Forms.TextBox();
            this.groupDestination = new System.Windows.Forms.GroupBox();
            this.labelDest = new System.Windows.Forms.Label();
            this.comboBoxDestination = new System.Windows.Forms.ComboBox();
            this.checkBoxAutoFormat = new System.Windows.Forms.CheckBox();
            this.groupSource = new System.Windows.Forms.GroupBox();
            this.labelSourceInfo = new System.Windows.Forms.Label();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.toolTipBackup = new System.Windows.Forms.ToolTip(this.components);
            this.groupImageInfo.SuspendLayout();
            this.groupDestination.SuspendLayout();
            this.groupSource.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonBackup
            // 
            this.buttonBackup.Location = new System.Drawing.Point(64, 495);
            this.buttonBackup.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.Size = new System.Drawing.Size(211, 50);
            this.buttonBackup.TabIndex = 11;
            this.buttonBackup.Text = "Start to backup";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
            // 
            // groupImageInfo
            // 
            this.groupImageInfo.Controls.Add(this.labelImageDesc);
            this.groupImageInfo.Controls.Add(this.richTextBoxImageDescription);
            this.groupImageInfo.Controls.Add(this.labelBuildId);
            this.groupImageInfo.Controls.Add(this.labelFolderName);
            this.groupImageInfo.Controls.Add(this.textBoxBuildId);
            this.groupImageInfo.Location = new System.Drawing.Point(14, 272);
            this.groupImageInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupImageInfo.Name = "groupImageInfo";
            this.groupImageInfo.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupImageInfo.Size = new System.Drawing.Size(313, 215);
            this.groupImageInfo.TabIndex = 9;
            this.groupImageInfo.TabStop = false;
            this.groupImageInfo.Text = "Image Information";
            // 
            // labelImageDesc
            // 
            this.labelImageDesc.AutoSize = true;
            this.labelImageDesc.Location = new System.Drawing.Point(5, 72);
            this.labelImageDesc.Name = "labelImageDesc";
            this.labelImageDesc.Size = new System.Drawing.Size(111, 15);
            this.labelImageDesc.TabIndex = 4;
            this.labelImageDesc.Text = "Image Description:";
            // 
            // richTextBoxImageDescription
            // 
            this.richTextBoxImageDescription.Location = new System.Drawing.Point(7, 91);
            this.richTextBoxImageDescription.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.richTextBoxImageDescription.MaxLength = 1024;
            this.richTextBoxImageDescription.Name = "richTextBoxImageDescription";
            this.richTextBoxImageDescription.Size = new System.Drawing.Size(298, 100);
            this.richTextBoxImageDescription.TabIndex = 3;
            this.richTextBoxImageDescription.Text = "";
            // 
            // labelBuildId
            // 
            this.labelBuildId.AutoSize = true;
            this.labelBuildId.Location = new System.Drawing.Point(7, 22);
            this.labelBuildId.Name = "labelBuildId";
            this.labelBuildId.Size = new System.Drawing.Size(53, 15);
            this.labelBuildId.TabIndex = 2;
            this.labelBuildId.Text = "Build ID:";
            // 
            // labelFolderName
            // 
            this.labelFolderName.AutoSize = true;
            this.labelFolderName.Location = new System.Drawing.Point(7, 196);
            this.labelFolderName.Name = "labelFolderName";
            this.labelFolderName.Size = new System.Drawing.Size(85, 15);
            this.labelFolderName.TabIndex = 1;
            this.labelFolderName.Text = "Folder Name: ";
            // 
            // textBoxBuildId
            // 
            this.textBoxBuildId.Location = new System.Drawing.Point(8, 41);
            this.textBoxBuildId.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxBuildId.MaxLength = 32;
            this.textBoxBuildId.Name = "textBoxBuildId";
            this.textBoxBuildId.Size = new System.Drawing.Size(297, 21);
            this.textBoxBuildId.TabIndex = 0;
            // 
            // groupDestination
            // 
            this.groupDestination.Controls.Add(this.labelDest);
            this.groupDestination.Controls.Add(this.comboBoxDestination);
            this.groupDestination.Location = new System.Drawing.Point(14, 130);
            this.groupDestination.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupDestination.Name = "groupDestination";
            this.groupDestination.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupDestination.Size = new System.Drawing.Size(313, 108);
            this.groupDestination.TabIndex = 8;
            this.groupDestination.TabStop = false;
            this.groupDestination.Text = "Destination";
            // 
            // labelDest
            // 
            this.labelDest.AutoSize = true;
            this.labelDest.Location = new System.Drawing.Point(10, 56);
            this.labelDest.Name = "labelDest";
            this.labelDest.Size = new System.Drawing.Size(120, 45);
            this.labelDest.TabIndex = 1;
            this.labelDest.Text = "Model: Unknown\r\nUsed Space: 0 bytes\r\nFree Space: 0 bytes";
            // 
            // comboBoxDestination
            // 
            this.comboBoxDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDestination.FormattingEnabled = true;
            this.comboBoxDestination.Location = new System.Drawing.Point(8, 28);
            this.comboBoxDestination.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboBoxDestination.Name = "comboBoxDestination";
            this.comboBoxDestination.Size = new System.Drawing.Size(291, 23);
            this.comboBoxDestination.TabIndex = 0;
            // 
            // checkBoxAutoFormat
            // 
            this.checkBoxAutoFormat.AutoSize = true;
            this.checkBoxAutoFormat.Location = new System.Drawing.Point(14, 245);
            this.checkBoxAutoFormat.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.checkBoxAutoFormat.Name = "checkBoxAutoFormat";
            this.checkBoxAutoFormat.Size = new System.Drawing.Size(171, 19);
            this.checkBoxAutoFormat.TabIndex = 2;
            this.checkBoxAutoFormat.Text = "Auto format and Make boot";
            this.checkBoxAutoFormat.UseVisualStyleBackColor = true;
            // 
            // groupSource
            // 
            this.groupSource.Controls.Add(this.labelSourceInfo);
            this.groupSource.Controls.Add(this.comboBoxSource);
            this.groupSource.Location = new System.Drawing.Point(14, 15);
            this.groupSource.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupSource.Name = "groupSource";
            this.groupSource.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupSource.Size = new System.Drawing.Size(313, 108);
            this.groupSource.TabIndex = 7;
            this.groupSource.TabStop = false;
            this.groupSource.Text = "Source";
            // 
            // labelSourceInfo
            // 
            this.labelSourceInfo.AutoSize = true;
            this.labelSourceInfo.Location = new System.Drawing.Point(10, 56);
            this.labelSourceInfo.Name = "labelSourceInfo";
            this.labelSourceInfo.Size = new System.Drawing.Size(120, 45);
            this.labelSourceInfo.TabIndex = 1;
            this.labelSourceInfo.Text = "Model: Unknown\r\nUsed Space: 0 bytes\r\nFree Space: 0 bytes";
            // 
            // comboBoxSource
            // 
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.FormattingEnabled = true;
            this.comboBoxSource.Location = new System.Drawing.Point(7, 26);
            this.comboBoxSource.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(291, 23);
            this.comboBoxSource.TabIndex = 0;
            // 
            // FormBackup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 560);
            this.Controls.Add(this.checkBoxAutoFormat);
            this.Controls.Add(this.buttonBackup);
            this.Controls.Add(this.groupImageInfo);
            this.Controls.Add(this.groupDestination);
            this.Controls.Add(this.groupSource);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBackup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MXsr Backup";
            this.Load += new System.EventHandler(this.FormBackup_Load);
            this.groupImageInfo.ResumeLayout(false);
            this.groupImageInfo.PerformLayout();
            this.groupDestination.ResumeLayout(false);
            this.groupDestination.PerformLayout();
            this.groupSource.ResumeLayout(false);
            this.groupSource.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonBackup;
        private System.Windows.Forms.GroupBox groupImageInfo;
        private System.Windows.Forms.Label labelFolderName;
        private System.Windows.Forms.TextBox textBoxBuildId;
        private System.Windows.Forms.GroupBox groupDestination;
        private System.Windows.Forms.CheckBox checkBoxAutoFormat;
        private System.Windows.Forms.Label labelDest;
        private System.Windows.Forms.ComboBox comboBoxDestination;
        private System.Windows.Forms.GroupBox groupSource;
        private System.Windows.Forms.Label labelSourceInfo;
        private System.Windows.Forms.ComboBox comboBoxSource;
        private System.Windows.Forms.ToolTip toolTipBackup;
        private System.Windows.Forms.Label labelImageDesc;
        private System.Windows.Forms.RichTextBox richTextBoxImageDescription;
        private System.Windows.Forms.Label labelBuildId;
    }
}
