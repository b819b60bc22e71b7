/*
 * Holds the data format name for requesting an object picker selection list.
 */
namespace Obrotro.Win32.ObjectPicker
{
    internal static class ClipboardFormat
    {
        public const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";
    }
}
