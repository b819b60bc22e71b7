/*
 * Holds the Win32 error code and SID type values that the account lookup uses.
 */
namespace Obrotro.Win32.ObjectPicker
{
    internal static class Win32Api
    {
        public const uint ERROR_INSUFFICIENT_BUFFER = 122;

        public enum SID_NAME_USE
        {
            /// <summary>
            /// Each following member is one higher, so SidTypeGroup is 2 and SidTypeLabel is 10.
            /// </summary>
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer,
            SidTypeLabel,
        }
    }
}
