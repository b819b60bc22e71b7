namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Describes the state of a property sheet page.
    /// </summary>
    public enum PropertyEditorPageState
    {
        /// <summary>
        /// This property sheet page has no special considerations.
        /// </summary>
        Default,

        /// <summary>
        /// This property sheet page has been completed.
        /// </summary>
        Completed,

        /// <summary>
        /// This property sheet page is selected.
        /// </summary>
        Selected
    }
}
