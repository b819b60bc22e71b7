/*
 * Tests PropertySheet buttons and the rules that every property editor applies to its pages. Each
 * page and sheet function records its name in a shared list, so the tests can check which
 * functions ran and in what order. The page rules cover the page type a Wizard accepts, page
 * ownership, refusing to select an unselectable page, and deselecting a page that becomes
 * unselectable or is removed.
 */
using System;
using System.Collections.Generic;
using Obrotro.Windows.Controls.PropertyEditors;
using Xunit;

namespace Obrotro.Tests
{
    public class PropertySheetTests
    {
        /// <summary>
        /// Names in the order the functions ran.
        /// </summary>
        private readonly List<string> _calls = new List<string>();
        private readonly PropertySheet _sheet = new PropertySheet();

        private PropertySheetPage AddPage(string name, bool result = true, bool isSelectable = true)
        {
            // One function serves accept, apply and cancel, so whichever button runs it records
            // the page and returns the chosen result.
            Func<PropertySheetPage, bool> func = p => { _calls.Add(name); return result; };
            var page = new PropertySheetPage { Name = name, AcceptFunc = func, ApplyFunc = func, CancelFunc = func, IsSelectable = isSelectable };
            _sheet.Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Sets the sheet-level function for the named button and returns that button; any name
        /// other than Accept or Apply means Cancel.
        /// </summary>
        private PropertyEditorButton ButtonWithSheetFunc(string button)
        {
            Func<PropertySheet, bool> func = s => { _calls.Add("sheet"); return true; };
            switch (button)
            {
                case "Accept": _sheet.AcceptFunc = func; return _sheet.AcceptButton;
                case "Apply": _sheet.ApplyFunc = func; return _sheet.ApplyButton;
                default: _sheet.CancelFunc = func; return _sheet.CancelButton;
            }
        }

        [Theory]
        [InlineData("Accept", "OK")]
        [InlineData("Apply", "Apply")]
        [InlineData("Cancel", "Cancel")]
        public void ButtonRunsEverySelectablePageThenTheSheet(string button, string text)
        {
            AddPage("one");
            // The unselectable page sits between the other two, and the button skips it.
            AddPage("hidden", isSelectable: false);
            AddPage("two");
            _sheet.Start();
            var ownerButton = ButtonWithSheetFunc(button);

            // Accept is labelled OK; the other two buttons keep their own names.
            Assert.Equal(text, ownerButton.ActualText);
            Assert.True(ownerButton.Execute());
            // The selectable pages run in order, then the sheet, and the button reports success.
            Assert.Equal(new[] { "one", "two", "sheet" }, _calls);
        }

        [Theory]
        [InlineData("Accept")]
        [InlineData("Apply")]
        [InlineData("Cancel")]
        public void PageReturningFalseStopsTheButton(string button)
        {
            // This test never calls Start, and the button still runs the page functions.
            AddPage("one", result: false);
            AddPage("two");
            var ownerButton = ButtonWithSheetFunc(button);

            Assert.False(ownerButton.Execute());
            // The first false stops the button, so neither page two nor the sheet function runs.
            Assert.Equal(new[] { "one" }, _calls);
        }
    }

    public class PropertyEditorPageRulesTests
    {
        [Fact]
        public void PageOfTheWrongTypeOrOwnedElsewhereIsRefused()
        {
            var wizard = new Wizard();
            // A Wizard accepts only WizardPage.
            Assert.Throws<InvalidOperationException>(() => wizard.Pages.Add(new PropertySheetPage()));

            var page = new WizardPage();
            wizard.Pages.Add(page);
            Assert.Same(wizard, page.Owner);
            // A page already owned by one editor cannot be added to another, and its first owner
            // keeps it.
            Assert.Throws<InvalidOperationException>(() => new Wizard().Pages.Add(page));
            Assert.Single(wizard.Pages);
        }

        [Fact]
        public void SelectingAnUnselectablePageThrows()
        {
            var sheet = new PropertySheet();
            sheet.Pages.Add(new PropertySheetPage { IsSelectable = false });

            // The refused selection leaves nothing selected.
            Assert.Throws<InvalidOperationException>(() => sheet.SelectedPageIndex = 0);
            Assert.Equal(-1, sheet.SelectedPageIndex);
        }

        [Fact]
        public void SelectedPageMadeUnselectableOrRemovedIsDeselected()
        {
            var deselected = new List<string>();
            var sheet = new PropertySheet();
            var first = new PropertySheetPage { Name = "first", DeselectedAction = p => deselected.Add(p.Name) };
            var second = new PropertySheetPage { Name = "second", DeselectedAction = p => deselected.Add(p.Name) };
            sheet.Pages.Add(first);
            sheet.Pages.Add(second);
            // Start selects the first page.
            sheet.Start();

            // Making the selected page unselectable deselects it, returns it to Default and runs
            // its DeselectedAction.
            first.IsSelectable = false;
            Assert.Equal(-1, sheet.SelectedPageIndex);
            Assert.Null(sheet.SelectedPage);
            Assert.False(first.IsSelected);
            Assert.Equal(PropertyEditorPageState.Default, first.State);

            sheet.SelectedPage = second;
            Assert.Equal(PropertyEditorPageState.Selected, second.State);
            // Removing the selected page deselects it and clears its owner.
            sheet.Pages.Remove(second);
            Assert.Equal(-1, sheet.SelectedPageIndex);
            Assert.False(second.IsSelected);
            Assert.Null(second.Owner);
            // Each deselection ran its DeselectedAction once, in order.
            Assert.Equal(new[] { "first", "second" }, deselected);
        }
    }
}
