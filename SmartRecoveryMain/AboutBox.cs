using System;
using System.Reflection;
using System.Windows.Forms;
using selsaRix;

namespace SmartRecoveryMain
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();

            buttonOk.Click += buttonOk_Click;

            String tmp;

            tmp = StringResource.GetString("CmmStrAbout");
            if (tmp == null) tmp = Properties.Resources.CmmStrAbout;
            this.Text = tmp;

            tmp = StringResource.GetString("CmmStrVersion");
            if (tmp == null) tmp = Properties.Resources.CmmStrVersion;
            labelVersion.Text = String.Format("{0} {1}", tmp, Assembly.GetExecutingAssembly().GetName().Version);

            labelProductName.Text = Application.ProductName;

            pictureBoxLogo.Image = Properties.Resources.about;
        }

        void buttonOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
