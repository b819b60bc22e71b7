namespace Obrotro.Win32.ObjectPicker
{
    internal static class ClipboardFormat
    {
        public const string CFSTR_Dsop_DS_SELECTION_LIST = "CFSTR_Dsop_DS_SELECTION_LIST";
    }
}
