/*
 * Checks that choosing a language in FormOption stores it and reloads the main window's texts. The
 * option form is opened twice from the same main window, and each close result is recorded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using selsaRix;
using SmartRecoveryMain;
using Xunit;

namespace SmartRecovery.Tests
{
    public class OptionTests
    {
        [Fact]
        public void ChoosingALanguageStoresItAndReloadsTheMainWindow()
        {
            using (new Sim())
            {
                QuerySetting.QuerySelmeriaSmartRecoveryParameterFromBIOS();
                FormEntry entry = new FormEntry(0);
                var listed = new List<string>();
                var results = new List<DialogResult>();

                Ui.Run(() => entry.ShowDialog(), Script());

                IEnumerable<object> Script()
                {
                    // The first pass switches from English to 中文 and closes with OK. The second
                    // pass picks the language already set and closes with Cancel.
                    foreach (int pass in new[] { 1, 2 })
                    {
                        Ui.Click(entry, "buttonOption");
                        while (Ui.Open("FormOption") == null)
                            yield return null;
                        Form option = Ui.Open("FormOption");
                        ComboBox languages = Ui.Get<ComboBox>(option, "comboBoxLanguage");
                        listed = languages.Items.Cast<string>().ToList();
                        // The handler is attached per form, so each pass adds exactly one result.
                        option.FormClosed += (s, e) => results.Add(option.DialogResult);
                        // The index is looked up in the listed items, so the order of the combo
                        // box does not matter. The check below sorts them anyway.
                        languages.SelectedIndex = listed.IndexOf("中文");
                        Ui.Click(option, "buttonOk");
                        while (Ui.Open("FormOption") != null)
                            yield return null;
                    }
                    entry.Close();
                }

                Assert.Equal(new[] { "English", "中文" }, listed.OrderBy(l => l));
                Assert.Equal(new List<DialogResult> { DialogResult.OK, DialogResult.Cancel }, results);
                // The choice is stored as zh-Hans, and the main window's button and title are
                // shown in that language.
                Assert.Equal("zh-Hans", QuerySetting.GetLanguage());
                Assert.Equal("备份", Ui.Get<Button>(entry, "buttonBackup").Text);
                Assert.Equal("智能恢复", entry.Text);
            }
        }
    }
}
