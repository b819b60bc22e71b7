// Walks a three-page Wizard with its Next button, then asks through a GalretiaMessageBox whether
// to finish. Where no one can click (under xvfb-run), name the button to press: WizardWalk Yes
using System;
using System.Linq;
using System.Windows.Forms;
using Obrotro.Windows;
using Obrotro.Windows.Controls.PropertyEditors;

/// <summary>
/// Prints the wizard's state on each page, then shows a Yes/No message box owned by a small form; a
/// button text given as the first argument is pressed automatically.
/// </summary>
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var wizard = new Wizard();
        // Each title becomes one page, so the walk below visits three pages in this order.
        foreach (var title in new[] { "Welcome", "Options", "Summary" })
        {
            wizard.Pages.Add(new WizardPage { Title = title });
        }
        ((WizardPage)wizard.Pages.Last()).FinishButton.IsEnabled = true;
        wizard.Start();

        // The state is printed before each move, and Execute returns false once there is no next
        // page, so exactly three lines are printed.
        do
        {
            Console.WriteLine("{0}: {1} {2}, {3} {4}",
                wizard.SelectedPage.Title,
                wizard.NextButton.ActualText, wizard.NextButton.ActualIsEnabled ? "enabled" : "disabled",
                wizard.FinishButton.ActualText, wizard.FinishButton.ActualIsEnabled ? "enabled" : "disabled");
        }
        while (wizard.NextButton.Execute());

        // The shown form supplies the window handle that owns the message box.
        using (var owner = new Form { Text = "Wizard", Width = 320, Height = 120 })
        using (var timer = new Timer { Interval = 500 })
        {
            owner.Show();
            if (args.Length > 0)
            {
                // The timer fires while the box is open and stops on its first tick, so the button
                // is pressed only once.
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    // The box opened after the owner, so it is the last of the open forms.
                    var box = Application.OpenForms[Application.OpenForms.Count - 1];
                    // First throws when no button of the box has the given text.
                    box.Controls.OfType<Button>().First(b => b.Text == args[0]).PerformClick();
                };
                timer.Start();
            }

            var messageBox = new GalretiaMessageBox
            {
                Text = "Finish the wizard?",
                Caption = "Wizard",
                Buttons = GalretiaMessageBoxButton.YesNo,
                Icon = GalretiaMessageBoxIcon.Question,
            };
            // Show returns only after the box closes, so Result is read once the answer is known.
            messageBox.Show(owner.Handle);
            Console.WriteLine("Result: {0}", messageBox.Result);
        }
    }
}
