/*
 * Tests GalretiaMessageBox by showing it modally over a real owner form. A WinForms timer, whose
 * ticks run on the UI message loop while Show is blocked, finds the open box, passes it to an
 * optional inspector and presses a button by its text. The inspector reads the box's caption and
 * buttons directly and its text, icon and default button through reflection. The tests then check
 * both Show's return value and Result.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obrotro.Windows;
using Xunit;

namespace Obrotro.Tests
{
    public class GalretiaMessageBoxTests
    {
        // Shows the box owned by a shown form, and from a timer presses the named button of the
        // open box (the last of the open forms) after handing that form to inspect.
        private static bool ShowAndPress(GalretiaMessageBox box, string buttonText, System.Action<Form> inspect = null)
        {
            using (var owner = new Form())
            using (var timer = new Timer { Interval = 100 })
            {
                owner.Show();
                timer.Tick += (s, e) =>
                {
                    // Stopping first makes the tick run once, even while the box is still open.
                    timer.Stop();
                    var form = Application.OpenForms[Application.OpenForms.Count - 1];
                    inspect?.Invoke(form);
                    // If no button has the wanted text, the form is closed so the test cannot hang
                    // on a modal box.
                    var button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == buttonText);
                    if (button != null)
                        button.PerformClick();
                    else
                        form.Close();
                };
                timer.Start();
                return box.Show(owner.Handle);
            }
        }

        // Mono's message box form keeps its text, icon and default button in private fields.
        private static object Field(Form form, string name)
        {
            // GetField returns null for an unknown name, so a renamed field fails here with a
            // NullReferenceException.
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void YesNoCancelBoxShowsItsTextAndGivesNo()
        {
            var box = new GalretiaMessageBox
            {
                Text = "Save changes?",
                Caption = "Editor",
                Buttons = GalretiaMessageBoxButton.YesNoCancel,
                Icon = GalretiaMessageBoxIcon.Question,
                DefaultButton = GalretiaMessageBoxResult.No,
            };
            string caption = null;
            object text = null, icon = null, defaultButton = null;
            string[] buttons = null;

            // The inspector runs before the click, so it sees the box as it was shown.
            var accepted = ShowAndPress(box, "No", form =>
            {
                caption = form.Text;
                text = Field(form, "msgbox_text");
                icon = Field(form, "alert_type");
                defaultButton = Field(form, "msgbox_default");
                buttons = form.Controls.OfType<Button>().Select(b => b.Text).ToArray();
            });

            Assert.Equal("Editor", caption);
            Assert.Equal("Save changes?", text);
            // YesNoCancel produces exactly these three buttons, in this order.
            Assert.Equal(new[] { "Yes", "No", "Cancel" }, buttons);
            // The field's type belongs to the message box form, so the icon is compared by its
            // name.
            Assert.Equal("Question", icon.ToString());
            // No is the second of Yes, No and Cancel, so it maps to Button2.
            Assert.Equal(MessageBoxDefaultButton.Button2, defaultButton);
            // Show returns true only for an accepting answer; No is not one.
            Assert.False(accepted);
            Assert.Equal(GalretiaMessageBoxResult.No, box.Result);
        }

        [Fact]
        public void OkCancelBoxWithOkPressedAccepts()
        {
            var box = new GalretiaMessageBox { Text = "Continue?", Buttons = GalretiaMessageBoxButton.OKCancel };

            Assert.True(ShowAndPress(box, "OK"));
            Assert.Equal(GalretiaMessageBoxResult.OK, box.Result);
            // After OK, Show returned true and IsAccept agrees.
            Assert.True(box.IsAccept);
        }
    }
}
