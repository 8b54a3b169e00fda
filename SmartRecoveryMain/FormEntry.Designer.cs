namespace SmartRecoveryMain
{
    partial class FormEntry
    {
        /// <summary>
        /// 必要的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEntry));
            this.buttonRecovery = new System.Windows.Forms.Button();
            this.buttonOption = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonInformation = new System.Windows.Forms.Button();
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.buttonBackup = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonRecovery
            // 
            this.buttonRecovery.BackColor = System.Drawing.Color.Transparent;
            this.buttonRecovery.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.icon_02;
            this.buttonRecovery.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonRecovery.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonRecovery.FlatAppearance.BorderSize = 0;
            this.buttonRecovery.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonRecovery.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonRecovery.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRecovery.Font = new System.Drawing.Font("Arial", 12F);
            this.buttonRecovery.Location = new System.Drawing.Point(177, 338);
            this.buttonRecovery.Name = "buttonRecovery";
            this.buttonRecovery.Size = new System.Drawing.Size(136, 136);
            this.buttonRecovery.TabIndex = 2;
            this.buttonRecovery.Text = "Recovery";
            this.buttonRecovery.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTipMain.SetToolTip(this.buttonRecovery, "Recovery");
            this.buttonRecovery.UseVisualStyleBackColor = false;
            // 
            // buttonOption
            // 
            this.buttonOption.BackColor = System.Drawing.Color.Transparent;
            this.buttonOption.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.icon_03;
            this.buttonOption.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonOption.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonOption.FlatAppearance.BorderSize = 0;
            this.buttonOption.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonOption.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonOption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOption.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonOption.Location = new System.Drawing.Point(333, 338);
            this.buttonOption.Name = "buttonOption";
            this.buttonOption.Size = new System.Drawing.Size(136, 136);
            this.buttonOption.TabIndex = 3;
            this.buttonOption.Text = "Option";
            this.buttonOption.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTipMain.SetToolTip(this.buttonOption, "Option");
            this.buttonOption.UseVisualStyleBackColor = false;
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = System.Drawing.Color.Transparent;
            this.buttonExit.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.icon_05;
            this.buttonExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonExit.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonExit.FlatAppearance.BorderSize = 0;
            this.buttonExit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonExit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonExit.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonExit.Location = new System.Drawing.Point(645, 338);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(136, 136);
            this.buttonExit.TabIndex = 5;
            this.buttonExit.Text = "Exit Program";
            this.buttonExit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTipMain.SetToolTip(this.buttonExit, "Exit Program");
            this.buttonExit.UseVisualStyleBackColor = false;
            // 
            // buttonInformation
            // 
            this.buttonInformation.BackColor = System.Drawing.Color.Transparent;
            this.buttonInformation.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.icon_04;
            this.buttonInformation.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonInformation.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonInformation.FlatAppearance.BorderSize = 0;
            this.buttonInformation.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonInformation.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonInformation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonInformation.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonInformation.Location = new System.Drawing.Point(489, 338);
            this.buttonInformation.Name = "buttonInformation";
            this.buttonInformation.Size = new System.Drawing.Size(136, 136);
            this.buttonInformation.TabIndex = 4;
            this.buttonInformation.Text = "Infomation";
            this.buttonInformation.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTipMain.SetToolTip(this.buttonInformation, "Information");
            this.buttonInformation.UseVisualStyleBackColor = false;
            // 
            // toolTipMain
            // 
            this.toolTipMain.AutomaticDelay = 100;
            this.toolTipMain.AutoPopDelay = 32000;
            this.toolTipMain.BackColor = System.Drawing.Color.LightYellow;
            this.toolTipMain.InitialDelay = 100;
            this.toolTipMain.ReshowDelay = 100;
            // 
            // buttonBackup
            // 
            this.buttonBackup.BackColor = System.Drawing.Color.Transparent;
            this.buttonBackup.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.icon_01;
            this.buttonBackup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonBackup.FlatAppearance.BorderColor = System.Drawing.Color.Red;
            this.buttonBackup.FlatAppearance.BorderSize = 0;
            this.buttonBackup.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonBackup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonBackup.Font = new System.Drawing.Font("Arial", 12F);
            this.buttonBackup.Location = new System.Drawing.Point(21, 338);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.Size = new System.Drawing.Size(136, 136);
            this.buttonBackup.TabIndex = 8;
            this.buttonBackup.Text = "Backup";
            this.buttonBackup.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTipMain.SetToolTip(this.buttonBackup, "Backup");
            this.buttonBackup.UseVisualStyleBackColor = false;
            // 
            // FormEntry
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::SmartRecoveryMain.Properties.Resources.bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.buttonBackup);
            this.Controls.Add(this.buttonInformation);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonOption);
            this.Controls.Add(this.buttonRecovery);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormEntry";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Smart Recovery";
            this.Load += new System.EventHandler(this.FormEntry_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonRecovery;
        private System.Windows.Forms.Button buttonOption;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttonInformation;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.Button buttonBackup;
    }
}
