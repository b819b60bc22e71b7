/*
 * Extends the WPF TextBox with a read-only HasText flag, a HasFocus flag, a HintText value and two
 * commands. HasText is updated by a change callback on Text, and HasFocus by focus events, so a
 * style can bind to both. Releasing Enter or Escape runs Command or CancelCommand, passing the
 * text box itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Windows.Controls
{
    public class HintTextBox : TextBox
    {
        /// <summary>
        /// The key stays private, so only this class can set HasText, while bindings read it
        /// through HasTextProperty.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly("HasText", typeof(Boolean), typeof(HintTextBox), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;
        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(HintTextBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// HasFocus is publicly settable, but the next focus event overwrites any value set from
        /// outside.
        /// </summary>
        public static readonly DependencyProperty HasFocusProperty = DependencyProperty.Register("HasFocus", typeof(Boolean), typeof(HintTextBox), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(HintTextBox));
        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(HintTextBox));

        static HintTextBox()
        {
            // Makes WPF look up a default style keyed to HintTextBox instead of inheriting
            // TextBox's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HintTextBox), new FrameworkPropertyMetadata(typeof(HintTextBox)));
            // Adds a change callback for Text on this type only, so HasText follows every change
            // to Text, including ones made through bindings.
            TextProperty.OverrideMetadata(typeof(HintTextBox), new FrameworkPropertyMetadata(TextPropertyChanged));
        }

        public HintTextBox()
        {
            GotFocus      += (s, e) => HasFocus = true;
            LostFocus     += (s, e) => HasFocus = false;
            PreviewKeyUp  += HandlePreviewKeyUp;
        }

        public Boolean HasText
        {
            get { return (Boolean) GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }

        public string HintText
        {
            get { return (string) GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        public Boolean HasFocus
        {
            get { return (Boolean) GetValue(HasFocusProperty); }
            set { SetValue(HasFocusProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand) GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        private void HandlePreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Runs on key release. Each command gets this text box as its parameter and runs only
            // when CanExecute returns true, otherwise the key does nothing.
            if (e.Key == Key.Return)
            {
                if (Command != null && Command.CanExecute(this))
                {
                    Command.Execute(this);
                }
            }
            else if (e.Key == Key.Escape && CancelCommand != null && CancelCommand.CanExecute(this))
            {
                CancelCommand.Execute(this);
            }
        }

        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            HintTextBox  textBox    = (HintTextBox) sender;
            // Both null and "" count as empty, while whitespace such as "  " counts as text.
            Boolean      hasText    = !String.IsNullOrEmpty(textBox.Text);

            // HasText is written only when it flips. Typing "a" then "ab" sets it once, on the
            // first character.
            if (hasText != textBox.HasText)
            {
                textBox.HasText = hasText;
            }
        }
    }
}
