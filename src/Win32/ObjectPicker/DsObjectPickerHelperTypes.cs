/*
 * Declares picker option flags, form and filter mode enums, and the callback signatures that judge
 * a directory path or entry.
 */
namespace Obrotro.Win32.ObjectPicker
{
    internal enum DsopInitInfoFlags : uint
    {
        Multiselect = 0x00000001,
        SkipTargetComputerDCCheck = 0x00000002
    }

    public enum DsFormType
    {
        None = 0,
        Objects,
        People,
        Printer,
        Computer,
        Volume,
        Container,
        Advanced,
    }

    public enum DsopFilterMode
    {
        None = 0,
        Native = 1,
        Mixed = 2,
        /// <summary>
        /// Numerically Native | Mixed, since 1 | 2 = 3.
        /// </summary>
        Both = 3,
    }

    public delegate bool EnableOkCallback(string adsPath);

    public delegate bool FilterCallback(string adsPath, string displayName, string objectClass);
}
