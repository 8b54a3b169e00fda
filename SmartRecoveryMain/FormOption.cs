/*
 * Lets the user pick the interface language from the string resource files found in the LOC
 * folder. The constructor localizes the dialog's texts and sets up owner-drawn tooltips the same
 * way the main window does. On load, each *.resources file whose name matches a neutral culture
 * adds that culture's native name to the combo box and the CultureInfo to m_langList, in the same
 * order, so a combo index is also a list position. OK saves the choice and reloads the string
 * resources only if the choice differs from the stored language, returning OK; every other path
 * returns Cancel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using selsaRix;

namespace SmartRecoveryMain
{
    public partial class FormOption : Form
    {

        /// <summary>
        /// Index-aligned with comboBoxLanguage.Items. ElementAt walks the linked list, so each
        /// lookup is linear in the number of languages.
        /// </summary>
        private LinkedList<CultureInfo> m_langList;


        public FormOption()
        {
            InitializeComponent();

            m_langList = new LinkedList<CultureInfo>();

            buttonOk.Click += buttonOk_Click;
            buttonCancel.Click += buttonCancel_Click;

            String tmp;

            tmp = StringResource.GetString("FormOption");
            if (tmp != null) this.Text = tmp;
            tmp = StringResource.GetString("FormOptionTip");
            if (tmp != null) toolTipOption.SetToolTip(this, tmp);

            tmp = StringResource.GetString("FormOptionLabelLanguage");
            if (tmp != null) labelLanguage.Text = tmp;
            tmp = StringResource.GetString("FormOptionLabelLanguageTip");
            if (tmp != null) toolTipOption.SetToolTip(labelLanguage, tmp);

            tmp = StringResource.GetString("FormOptionButtonOk");
            if (tmp != null) buttonOk.Text = tmp;
            tmp = StringResource.GetString("FormOptionButtonOkTip");
            if (tmp != null) toolTipOption.SetToolTip(buttonOk, tmp);

            tmp = StringResource.GetString("FormOptionButtonCancel");
            if (tmp != null) buttonCancel.Text = tmp;
            tmp = StringResource.GetString("FormOptionButtonCancelTip");
            if (tmp != null) toolTipOption.SetToolTip(buttonCancel, tmp);

            tmp = StringResource.GetString("FormOptionComboBoxLanguageTip");
            if (tmp != null) toolTipOption.SetToolTip(comboBoxLanguage, tmp);

            toolTipOption.OwnerDraw = true;
            toolTipOption.Popup += toolTipOption_Popup;
            toolTipOption.Draw += toolTipOption_Draw; 
        }

        void toolTipOption_Draw(object sender, DrawToolTipEventArgs e)
        {
            ToolTip tt = sender as ToolTip;

            using (Font f = new Font("Arial", 11))
            {
                e.DrawBackground();
                e.DrawBorder();

                e.Graphics.DrawString(tt.GetToolTip(e.AssociatedControl), f, Brushes.Black, new PointF(2, 2));
            }
        }

        void toolTipOption_Popup(object sender, PopupEventArgs e)
        {
            ToolTip tt = sender as ToolTip;

            Size size = new Size();

            using (Font f = new Font("Arial", 11))
                size = TextRenderer.MeasureText(tt.GetToolTip(e.AssociatedControl), f);

            size.Width += 8;
            size.Height += 4;

            e.ToolTipSize = size;
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            m_langList.Clear();
            this.Close();
        }

        void buttonOk_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for example when the stored language
            // has no file; the && then skips ElementAt entirely.
            if (comboBoxLanguage.SelectedIndex >= 0 &&
                QuerySetting.GetLanguage() != m_langList.ElementAt(comboBoxLanguage.SelectedIndex).Name)
            {
                // The setting is saved before the resources are reloaded. The OK result makes
                // FormEntry call reloadloc, which reads the strings loaded here.
                QuerySetting.SetLanguage(m_langList.ElementAt(comboBoxLanguage.SelectedIndex).Name);

                StringResource.InitResource(m_langList.ElementAt(comboBoxLanguage.SelectedIndex).Name);

                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }

            m_langList.Clear();
            this.Close();
        }

        void FormOption_Load(object sender, EventArgs e)
        {
            String language = QuerySetting.GetLanguage();

            // The path is relative, so it is resolved against the process's current working
            // directory.
            String[] resourceFiles = Directory.GetFiles(Path.Combine(".", "LOC"), "*.resources");

            m_langList.Clear();

            foreach (String resourceFile in resourceFiles)
            {
                foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                {
                    // Builds the path with the same "." and "LOC" prefix that GetFiles returns, so
                    // a plain string comparison works. ToLower makes the match case-insensitive:
                    // culture "fr" matches a file named FR.resources. Files named after specific,
                    // region-qualified cultures match no neutral culture and are not listed.
                    String str = Path.Combine(".", "LOC", String.Format("{0}.resources", ci.Name));

                    if (str.ToLower() == resourceFile.ToLower())
                    {
                        comboBoxLanguage.Items.Add(ci.NativeName);

                        m_langList.AddLast(ci);

                        if (ci.Name == language)
                        {
                            // Count - 1 is the index of the item just added, which is the stored
                            // language.
                            comboBoxLanguage.SelectedIndex = comboBoxLanguage.Items.Count - 1;
                        }

                        // Stops after the first matching culture, so each file adds at most one
                        // entry.
                        break;
                    }

                }
            }
        }

    }
}
