using System.Windows;
using System.Windows.Interop;
using Obrotro.Collections;
using Forms = System.Windows.Forms;

namespace Obrotro.Windows
{
    /// <summary>
    /// Represents a customized message box.
    /// </summary>
    /// <remarks>
    /// <para>If you need to use a WPF message box, use <see cref="MessageBox" />.</para>
    /// </remarks>
    public class GalretiaMessageBox : IDialogHostComponent
    {
        private static readonly TwoWayDictionary<Forms.DialogResult, GalretiaMessageBoxResult> ResultMap =
            new TwoWayDictionary<Forms.DialogResult, GalretiaMessageBoxResult>
                {
                    { Forms.DialogResult.Cancel,    GalretiaMessageBoxResult.Cancel },
                    { Forms.DialogResult.No,        GalretiaMessageBoxResult.No },
                    { Forms.DialogResult.None,      GalretiaMessageBoxResult.None },
                    { Forms.DialogResult.OK,        GalretiaMessageBoxResult.OK },
                    { Forms.DialogResult.Yes,       GalretiaMessageBoxResult.Yes },
                };

        private static readonly TwoWayDictionary<Forms.MessageBoxButtons, GalretiaMessageBoxButton> ButtonsMap =
            new TwoWayDictionary<Forms.MessageBoxButtons, GalretiaMessageBoxButton>
                {
                    { Forms.MessageBoxButtons.OK,           GalretiaMessageBoxButton.OK },
                    { Forms.MessageBoxButtons.OKCancel,     GalretiaMessageBoxButton.OKCancel },
                    { Forms.MessageBoxButtons.YesNo,        GalretiaMessageBoxButton.YesNo },
                    { Forms.MessageBoxButtons.YesNoCancel,  GalretiaMessageBoxButton.YesNoCancel },
                };

        private static readonly TwoWayDictionary<Forms.MessageBoxIcon, GalretiaMessageBoxIcon> IconMap =
            new TwoWayDictionary<Forms.MessageBoxIcon, GalretiaMessageBoxIcon>
                {
                    { Forms.MessageBoxIcon.Hand,        GalretiaMessageBoxIcon.Error },
                    { Forms.MessageBoxIcon.Exclamation, GalretiaMessageBoxIcon.Warning },
                    { Forms.MessageBoxIcon.Asterisk,    GalretiaMessageBoxIcon.Information },
                    { Forms.MessageBoxIcon.Question,    GalretiaMessageBoxIcon.Question },
                };

        /// <summary>
        /// Initializes a new instance of the <see cref="GalretiaMessageBox" /> class.
        /// </summary>
        public GalretiaMessageBox()
        {
            this.Text = string.Empty;
            this.Caption = string.Empty;
            this.Buttons = GalretiaMessageBoxButton.OK;
            this.Icon = GalretiaMessageBoxIcon.Error;
            this.DefaultButton = GalretiaMessageBoxResult.OK;
            this.Options = GalretiaMessageBoxOptions.None;
            this.Result = GalretiaMessageBoxResult.None;
        }

        /// <summary>
        /// Gets or sets the text to display within the message box.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the caption of the message box.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets a value indicating which buttons to display on the message box.
        /// </summary>
        public GalretiaMessageBoxButton Buttons { get; set; }

        /// <summary>
        /// Gets or sets the icon that appears in the window title bar.
        /// </summary>
        public GalretiaMessageBoxIcon Icon { get; set; }

        /// <summary>
        /// Gets or sets the default result returned when the user presses the enter key.
        /// </summary>
        public GalretiaMessageBoxResult DefaultButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating which options to display on the message box.
        /// </summary>
        public GalretiaMessageBoxOptions Options { get; set; }

        /// <summary>
        /// Gets the <see cref="GalretiaMessageBoxResult" /> returned from <see cref="Show(System.IntPtr)" />.
        /// </summary>
        public GalretiaMessageBoxResult Result { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the result is a positive/affirmative dialog result.
        /// </summary>
        public bool IsAccept
        {
            get { return this.Result == GalretiaMessageBoxResult.OK || this.Result == GalretiaMessageBoxResult.Yes; }
        }

        /// <summary>
        /// Displays the message box window.
        /// </summary>
        /// <param name="parentHandle">The native window handle of the parent window.</param>
        /// <returns>
        /// Returns a value indicating whether the user selected an accepting dialog result.
        /// When false, check the <see cref="Result" /> property to see what the user selected.
        /// </returns>
        public bool Show(System.IntPtr parentHandle)
        {
            // mirror the appearance of the windows forms message box window
            // for the default button
            var defaultButton = Forms.MessageBoxDefaultButton.Button1;
            switch (this.Buttons)
            {
                // check if the default button should be the second button on the message box window
                case GalretiaMessageBoxButton.OKCancel:
                    if (this.DefaultButton == GalretiaMessageBoxResult.Cancel)
                        defaultButton = Forms.MessageBoxDefaultButton.Button2;
                    break;
                case GalretiaMessageBoxButton.YesNo:
                    if (this.DefaultButton == GalretiaMessageBoxResult.No)
                        defaultButton = Forms.MessageBoxDefaultButton.Button2;
                    break;
                case GalretiaMessageBoxButton.YesNoCancel:
                    if (this.DefaultButton == GalretiaMessageBoxResult.Yes)
                        defaultButton = Forms.MessageBoxDefaultButton.Button1;
                    else if (this.DefaultButton == GalretiaMessageBoxResult.No)
                        defaultButton = Forms.MessageBoxDefaultButton.Button2;
                    else
                        defaultButton = Forms.MessageBoxDefaultButton.Button3;
                    break;
            }

            // translate the message box options to win forms message box options
            var options = (Forms.MessageBoxOptions)0;
            if (IsOptionSet(this.Options, GalretiaMessageBoxOptions.DefaultDesktopOnly))
                options |= Forms.MessageBoxOptions.DefaultDesktopOnly;
            if (IsOptionSet(this.Options, GalretiaMessageBoxOptions.RightAlign))
                options |= Forms.MessageBoxOptions.RightAlign;
            if (IsOptionSet(this.Options, GalretiaMessageBoxOptions.RtlReading))
                options |= Forms.MessageBoxOptions.RtlReading;
            if (IsOptionSet(this.Options, GalretiaMessageBoxOptions.ServiceNotification))
                options |= Forms.MessageBoxOptions.ServiceNotification;

            // show the windows forms message box
            var winFormsResult = Forms.MessageBox.Show(
                new Win32Window(parentHandle),
                this.Text,
                this.Caption,
                ((ReverseDictionary<Forms.MessageBoxButtons, GalretiaMessageBoxButton>)ButtonsMap)[this.Buttons],
                ((ReverseDictionary<Forms.MessageBoxIcon, GalretiaMessageBoxIcon>)IconMap)[this.Icon],
                defaultButton,
                options);

            // translate the winforms result to the message box result
            this.Result = ResultMap[winFormsResult];
            return this.IsAccept;
        }

        private static bool IsOptionSet(GalretiaMessageBoxOptions value, GalretiaMessageBoxOptions flag)
        {
            return ((value & flag) == flag);
        }

        class Win32Window : Forms.IWin32Window
        {
            public Win32Window(System.IntPtr handle)
            {
                this.Handle = handle;
            }

            public System.IntPtr Handle { get; private set; }
        }
    }
}
