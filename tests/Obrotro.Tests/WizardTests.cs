/*
 * Tests Wizard navigation and its buttons. Pages are added before Start, which selects the first
 * selectable page. Next and Back move between selectable pages and mark the pages passed as
 * completed. The tests also check that page-level and wizard-level functions can veto a move, and
 * that each button takes its text, visibility and enabled state from the selected page when set
 * there and otherwise from the wizard.
 */
using System.Linq;
using Obrotro.Windows.Controls.PropertyEditors;
using Xunit;

namespace Obrotro.Tests
{
    public class WizardTests
    {
        private static Wizard NewWizard(params WizardPage[] pages)
        {
            var wizard = new Wizard();
            foreach (var page in pages)
                wizard.Pages.Add(page);
            wizard.Start();
            return wizard;
        }

        [Fact]
        public void NextAndBackWalkTheSelectablePages()
        {
            // A and C cannot be selected, so navigation uses only B and D.
            var a = new WizardPage { Title = "A", IsSelectable = false };
            var b = new WizardPage { Title = "B" };
            var c = new WizardPage { Title = "C", IsSelectable = false };
            var d = new WizardPage { Title = "D" };
            var wizard = NewWizard(a, b, c, d);

            // Start skips A and selects B.
            Assert.Same(b, wizard.SelectedPage);
            Assert.Equal(PropertyEditorPageState.Selected, b.State);
            // No selectable page lies before B, so Back is disabled. Finish stays disabled until a
            // page enables it.
            Assert.False(wizard.BackButton.ActualIsEnabled);
            Assert.True(wizard.NextButton.ActualIsEnabled);
            Assert.False(wizard.FinishButton.ActualIsEnabled);
            Assert.Equal(new[] { "< Back", "Next >", "Finish", "Cancel" },
                new[] { wizard.BackButton, wizard.NextButton, wizard.FinishButton, wizard.CancelButton }.Select(x => x.ActualText));

            // Next skips C and lands on D at index 3, marking both B and C completed, even though
            // C was never shown.
            Assert.True(wizard.NextButton.Execute());
            Assert.Equal(3, wizard.SelectedPageIndex);
            Assert.True(b.IsCompleted && c.IsCompleted);
            Assert.Equal(PropertyEditorPageState.Completed, b.State);
            // D is the last selectable page, so Next is disabled and executing it fails.
            Assert.False(wizard.NextButton.ActualIsEnabled);
            Assert.False(wizard.NextButton.Execute());

            // Back returns to B, which is no longer completed, and D goes back to Default.
            Assert.True(wizard.BackButton.Execute());
            Assert.Same(b, wizard.SelectedPage);
            Assert.False(b.IsCompleted);
            Assert.Equal(PropertyEditorPageState.Default, d.State);
            Assert.False(d.IsSelected);
        }

        [Fact]
        public void PagesAddedOrRemovedAroundTheSelectedPageKeepItSelected()
        {
            var first = new WizardPage();
            var selected = new WizardPage();
            var wizard = NewWizard(first, selected);
            wizard.NextButton.Execute();

            var inserted = new WizardPage();
            // Inserting before the selected page moves it from index 1 to 2, and the new page
            // counts as completed because it lies behind.
            wizard.Pages.Insert(0, inserted);
            Assert.Equal(2, wizard.SelectedPageIndex);
            Assert.Equal(PropertyEditorPageState.Completed, inserted.State);
            Assert.Equal(PropertyEditorPageState.Selected, selected.State);

            // Adding a page after the last one gives Next somewhere to go again.
            wizard.Pages.Add(new WizardPage());
            Assert.True(wizard.NextButton.ActualIsEnabled);

            // Removing a page before the selected one moves its index back from 2 to 1.
            wizard.Pages.Remove(first);
            Assert.Equal(1, wizard.SelectedPageIndex);
            Assert.Same(selected, wizard.SelectedPage);
        }

        [Fact]
        public void PageOrWizardFuncVetoesTheMove()
        {
            var first = new WizardPage { NextFunc = p => false };
            var second = new WizardPage();
            var wizard = NewWizard(first, second);

            // The selected page's NextFunc vetoes the move.
            Assert.False(wizard.NextButton.Execute());
            Assert.Same(first, wizard.SelectedPage);

            // Clearing the function removes the veto.
            first.NextFunc = null;
            Assert.True(wizard.NextButton.Execute());
            // A wizard-level function can veto too, here for Back.
            wizard.BackFunc = w => false;
            Assert.False(wizard.BackButton.Execute());
            Assert.Same(second, wizard.SelectedPage);
        }

        [Fact]
        public void ButtonsFollowThePageSettingsThenTheWizards()
        {
            var first = new WizardPage();
            var last = new WizardPage();
            var wizard = NewWizard(first, last);
            wizard.NextButton.Text = "Onward";
            // The page hides Cancel, and a hidden button is also reported as disabled.
            first.CancelButton.IsVisible = false;

            Assert.Equal("Onward", wizard.NextButton.ActualText);
            Assert.False(wizard.CancelButton.ActualIsVisible);
            Assert.False(wizard.CancelButton.ActualIsEnabled);
            // An enabled Next is the default button.
            Assert.True(wizard.NextButton.IsDefault);

            // Settings on the selected page override the wizard's, and a disabled Next stops being
            // the default.
            first.NextButton.Text = "Go";
            first.NextButton.IsEnabled = false;
            Assert.Equal("Go", wizard.NextButton.ActualText);
            Assert.False(wizard.NextButton.ActualIsEnabled);
            Assert.False(wizard.NextButton.IsDefault);

            // With null, enabling falls back to the wizard.
            first.NextButton.IsEnabled = null;
            // On the last page the first page's settings no longer apply. With Next and Finish
            // disabled, Cancel becomes the default.
            wizard.NextButton.Execute();
            Assert.Equal("Onward", wizard.NextButton.ActualText);
            Assert.True(wizard.CancelButton.ActualIsVisible);
            Assert.True(wizard.CancelButton.IsDefault);

            // Once Finish is enabled it takes the default from Cancel.
            last.FinishButton.IsEnabled = true;
            Assert.True(wizard.FinishButton.ActualIsEnabled);
            Assert.True(wizard.FinishButton.IsDefault);
            Assert.False(wizard.CancelButton.IsDefault);
        }
    }
}
