/*
 * Drives the main window, FormEntry. Each button must open its own form, and Exit must hide the
 * window. The result code passed to the constructor must produce exactly one message, or none for
 * 0. The scripts are iterators that yield while they wait, so the dialog keeps running between
 * their checks.
 */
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
                // Result 0 is the one code that shows no message at start.
                FormEntry entry = new FormEntry(0);
                List<string> opened = new List<string>();

                Ui.Run(() => entry.ShowDialog(), Script());

                // This local iterator can record into opened because it captures it. The list is
                // checked only after the dialog returns.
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
                        // The form is closed, and the script waits until it is gone before the
                        // next click, so only one child form is ever open.
                        Ui.Open(button.Value).Close();
                        foreach (object step in Ui.Until(() => Ui.Open(button.Value) == null))
                            yield return step;
                    }
                    // Exit ends ShowDialog, which is why entry.Visible is false afterwards.
                    Ui.Click(entry, "buttonExit");
                }

                Assert.Equal(new[] { "FormBackup", "FormRecovery", "FormOption", "AboutBox" }, opened);
                Assert.False(entry.Visible);
            }
        }

        /// <summary>
        /// Codes 1 to 4 each map to one result message, in English since no language is stored.
        /// </summary>
        [Theory]
        [InlineData(0, null)]
        [InlineData(1, "Image created successfully.")]
        [InlineData(2, "Failed to create image. Please try again.")]
        [InlineData(3, "Recovery operation completed successfully.")]
        [InlineData(4, "Smart recovery failed. Please try again.")]
        public void TheLastResultIsShownOnceAtStart(int result, string message)
        {
            using (new Sim())
            {
                FormEntry entry = new FormEntry(result);
                Ui.Run(() => entry.ShowDialog(), CloseWhenShown(entry));

                Assert.Equal(message == null ? new string[0] : new[] { message }, Ui.Messages);
            }
        }

        static IEnumerable<object> CloseWhenShown(Form form)
        {
            // Waits until the form is shown so that Close cannot run before the form appears.
            while (!form.Visible)
                yield return null;
            form.Close();
        }
    }
}
