using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using selsaRix;
using SmartRecoveryMain;
using Xunit;

namespace SmartRecovery.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void EachButtonOpensItsFormAndExitCloses()
        {
            using (new Sim())
            {
                Assert.Equal(QuerySetting.MxsrErrorCode.Success, QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS());
                FormEntry entry = new FormEntry(0);
                List<string> opened = new List<string>();

                Ui.Run(() => entry.ShowDialog(), Script());

                IEnumerable<object> Script()
                {
                    var buttons = new Dictionary<string, string> { { "buttonBackup", "FormBackup" }, { "buttonRecovery", "FormRecovery" },
                        { "buttonOption", "FormOption" }, { "buttonInformation", "AboutBox" } };
                    foreach (var button in buttons)
                    {
                        Ui.Click(entry, button.Key);
                        foreach (object step in Ui.Until(() => Ui.Open(button.Value) != null))
                            yield return step;
                        opened.Add(button.Value);
                        Ui.Open(button.Value).Close();
                        foreach (object step in Ui.Until(() => Ui.Open(button.Value) == null))
                            yield return step;
                    }
                    Ui.Click(entry, "buttonExit");
                }

                Assert.Equal(new[] { "FormBackup", "FormRecovery", "FormOption", "AboutBox" }, opened);
                Assert.False(entry.Visible);
            }
        }
    }
}
