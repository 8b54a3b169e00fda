/*
 * Shows the program's main menu: five image buttons that open the backup, recovery, options and
 * about dialogs, or close the window. The constructor lays out the controls, overwrites their
 * texts and tooltips with localized strings through reloadloc, stores the mode it was given, wires
 * the click handlers and switches the tooltip to owner drawing. When the form loads, modes 1 to 4
 * pop up a message about a finished backup or recovery; any other mode shows nothing. When the
 * options dialog returns OK, reloadloc runs again so the window shows the newly chosen language.
 */
using System;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

using selsaRix;

namespace SmartRecoveryMain
{
    public partial class FormEntry : Form
    {
        /// <summary>
        /// Read once, in FormEntry_Load: 1 means backup succeeded, 2 backup failed, 3 recovery
        /// succeeded and 4 recovery failed; 0 or any other value shows no message.
        /// </summary>
        private int defaultMode;

        public FormEntry(int mode)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because it writes to the controls that method
            // creates and replaces the texts it sets.
            reloadloc();

            defaultMode = mode;

            buttonExit.Click += buttonExit_Click;
            buttonInformation.Click += buttonInformation_Click;
            buttonOption.Click += buttonOption_Click;
            buttonRecovery.Click += buttonRecovery_Click;
            buttonBackup.Click += buttonBackup_Click;

            // With OwnerDraw on, the Popup handler decides the tooltip's size and the Draw handler
            // paints it; both use Arial 11, so the measured size fits the painted text.
            toolTipMain.OwnerDraw = true;
            toolTipMain.Popup += toolTipMain_Popup;
            toolTipMain.Draw += toolTipMain_Draw; 
        }

        /// <summary>
        /// Paints the default background and border, then the control's tooltip text in black at a
        /// 2-pixel inset from the top-left corner.
        /// </summary>
        void toolTipMain_Draw(object sender, DrawToolTipEventArgs e)
        {
            ToolTip tt = sender as ToolTip;

            using (Font f = new Font("Arial", 11))
            {
                e.DrawBackground();
                e.DrawBorder();

                e.Graphics.DrawString(tt.GetToolTip(e.AssociatedControl), f, Brushes.Black, new PointF(2, 2));
            }
        }

        /// <summary>
        /// Measures the tooltip text in Arial 11 and pads it by 8 pixels in width and 4 in height;
        /// for example, text measuring 120 by 17 gives a 128 by 21 tooltip, leaving room for the
        /// 2-pixel inset used in toolTipMain_Draw.
        /// </summary>
        void toolTipMain_Popup(object sender, PopupEventArgs e)
        {
            ToolTip tt = sender as ToolTip;

            Size size = new Size();

            using (Font f = new Font("Arial", 11))
                size = TextRenderer.MeasureText(tt.GetToolTip(e.AssociatedControl), f);

            size.Width += 8;
            size.Height += 4;

            e.ToolTipSize = size;
        }

        /// <summary>
        /// Looks up a caption and a tooltip for the form and each button; a null lookup leaves the
        /// current text as it is, so a key missing after a language change keeps whatever text was
        /// shown before.
        /// </summary>
        private void reloadloc() {
            String tmp;

            tmp = StringResource.GetString("FormEntry");
            if (tmp != null) this.Text = tmp;
            tmp = StringResource.GetString("FormEntryTip");
            // Sets the tooltip shown over the form's own background, not over a button.
            if (tmp != null) toolTipMain.SetToolTip(this, tmp);
           
            tmp = StringResource.GetString("FormEntryButtonBackup");
            if (tmp != null) buttonBackup.Text = tmp;
            tmp = StringResource.GetString("FormEntryButtonBackupTip");
            if (tmp != null) toolTipMain.SetToolTip(buttonBackup, tmp);
    
            tmp = StringResource.GetString("FormEntryButtonRecovery");
            if (tmp != null) buttonRecovery.Text = tmp;
            tmp = StringResource.GetString("FormEntryButtonRecoveryTip");
            if (tmp != null) toolTipMain.SetToolTip(buttonRecovery, tmp);      
   
            tmp = StringResource.GetString("FormEntryButtonInformation");
            if (tmp != null) buttonInformation.Text = tmp;
            tmp = StringResource.GetString("FormEntryButtonInformationTip");
            if (tmp != null) toolTipMain.SetToolTip(buttonInformation, tmp);
   
            tmp = StringResource.GetString("FormEntryButtonOption");
            if (tmp != null) buttonOption.Text = tmp;
            tmp = StringResource.GetString("FormEntryButtonOptionTip");
            if (tmp != null) toolTipMain.SetToolTip(buttonOption, tmp);
   
            tmp = StringResource.GetString("FormEntryButtonExit");
            if (tmp != null) buttonExit.Text = tmp;
            tmp = StringResource.GetString("FormEntryButtonExitTip");
            if (tmp != null) toolTipMain.SetToolTip(buttonExit, tmp);
        }

        /// <summary>
        /// Each case first tries the localized string and falls back to the string embedded in the
        /// project's resources, so the message always has text. The box is modal and appears while
        /// the form is loading, before the menu is first shown.
        /// </summary>
        private void FormEntry_Load(object sender, EventArgs e)
        {
            switch (defaultMode)
            {
                case 1:
                    {
                        String msgBoxText;
                        String caption;

                        msgBoxText = StringResource.GetString("MsgTxtBackupSuccess");
                        if (msgBoxText == null) msgBoxText = Properties.Resources.MsgTxtBackupSuccess;
                        caption = StringResource.GetString("MsgCapInfo");
                        if (caption == null) caption = Properties.Resources.MsgCapInfo;

                        MessageBox.Show(msgBoxText,
                                        caption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information
                                        );
                    }
                    break;
                // Failure cases use the error caption and icon; success cases use the information
                // caption and icon.
                case 2:
                    {
                        String msgBoxText;
                        String caption;

                        msgBoxText = StringResource.GetString("MsgTxtBackupFail");
                        if (msgBoxText == null) msgBoxText = Properties.Resources.MsgTxtBackupFail;
                        caption = StringResource.GetString("MsgCapError");
                        if (caption == null) caption = Properties.Resources.MsgCapError;

                        MessageBox.Show(msgBoxText,
                                        caption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error
                                        );
                    }
                    break;
                case 3:
                    {
                        String msgBoxText;
                        String caption;

                        msgBoxText = StringResource.GetString("MsgTxtRecoverySuccess");
                        if (msgBoxText == null) msgBoxText = Properties.Resources.MsgTxtRecoverySuccess;
                        caption = StringResource.GetString("MsgCapInfo");
                        if (caption == null) caption = Properties.Resources.MsgCapInfo;

                        MessageBox.Show(msgBoxText,
                                        caption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information
                                        );
                    }
                    break;
                case 4:
                    {
                        String msgBoxText;
                        String caption;

                        msgBoxText = StringResource.GetString("MsgTxtRecoveryFail");
                        if (msgBoxText == null) msgBoxText = Properties.Resources.MsgTxtRecoveryFail;
                        caption = StringResource.GetString("MsgCapError");
                        if (caption == null) caption = Properties.Resources.MsgCapError;

                        MessageBox.Show(msgBoxText,
                                        caption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error
                                        );
                    }
                    break;
            }
        }

        /// <summary>
        /// The dialog is modal, so this handler waits until it closes. A form shown with ShowDialog
        /// is not disposed when it closes, so Dispose is called here.
        /// </summary>
        void buttonBackup_Click(object sender, EventArgs e)
        {
            FormBackup formBackup = new FormBackup();

            formBackup.ShowDialog();
            formBackup.Dispose();
            formBackup = null;
        }

        void buttonRecovery_Click(object sender, EventArgs e)
        {
            FormRecovery formRecovery = new FormRecovery();

            formRecovery.ShowDialog();
            formRecovery.Dispose();
            formRecovery = null;
        }

        void buttonOption_Click(object sender, EventArgs e)
        {
            DialogResult res;
            FormOption formOption = new FormOption();

            // The result is kept before Dispose. FormOption returns OK only after it has changed
            // the language and reloaded the string resources.
            res = formOption.ShowDialog();
            formOption.Dispose();
            formOption = null;

            if (res == DialogResult.OK)
            {
                // Picks up the strings that FormOption loaded through StringResource.InitResource.
                reloadloc();
            }

        }

        void buttonInformation_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();

            aboutBox.ShowDialog();
            aboutBox.Dispose();
            aboutBox = null;
        }

        void buttonExit_Click(object sender, EventArgs e)
        {
            // The other dialogs are all modal, so none of them is open when this runs.
            this.Close();
        }


    }
}
