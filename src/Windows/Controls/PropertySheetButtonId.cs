namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Identifies a property sheet button.
    /// </summary>
    public enum PropertySheetButtonId
    {
        /// <summary>
        /// Null button.
        /// </summary>
        None,
        
        /// <summary>
        /// Back button.
        /// </summary>
        Back,

        /// <summary>
        /// Next button.
        /// </summary>
        Next,

        /// <summary>
        /// Finish button.
        /// </summary>
        Finish,

        /// <summary>
        /// Accept button.
        /// </summary>
        Accept,

        /// <summary>
        /// Apply button.
        /// </summary>
        Apply,

        /// <summary>
        /// Cancel button.
        /// </summary>
        Cancel
    }
}
