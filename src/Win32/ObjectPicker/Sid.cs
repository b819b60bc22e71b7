/*
 * Holds a security identifier in an unmanaged copy made from a byte array and checked before it is
 * kept. Instances are compared by content, converted to their string form, and resolved to an
 * account name and domain. The unmanaged copy is owned by the instance and freed on Dispose or
 * finalization, after which the pointer is zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Obrotro.Win32.ObjectPicker
{
#pragma warning disable 0659 // class override Equals but not GetHashCode (we ARE overriding GetHashCode)

    internal sealed class Sid : IDisposable
    {
        // Note: FxCop wants it to be SafeHandle, but that's also FxCop, presumably not worth the effort.
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        private IntPtr _data;

        #region Override of object

        public override bool Equals(object obj)
        {
            // Any non-Sid object, including null, is unequal; two Sid instances are compared by
            // their SID contents through EqualSid, not by pointer.
            var rhs = obj as Sid;
            if (rhs == null)
                return false;

            // Since SID's are consistent, compare the raw data.
            return NativeMethods.EqualSid(rhs._data, _data);
        }

        public override int GetHashCode()
        {
            // Equal SIDs hold equal bytes, so the hash is taken over them: 8 bytes of revision,
            // sub-authority count and identifier authority, then 4 bytes for each sub-authority.
            int hash = 0;
            for (int offset = 0; offset < 8 + 4 * Marshal.ReadByte(_data, 1); offset += 4)
                hash = hash * 31 + Marshal.ReadInt32(_data, offset);
            return hash;
        }
        #endregion


        public Sid(byte[] data)
        {
            // Accept one SID data object.
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
            // Init checks the copied bytes with IsValidSid and, when they are not a valid SID, frees
            // the copy and throws ArgumentException, so a constructed instance always holds a checked SID.
            Init(ptr);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Sid()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // FreeHGlobal does nothing on a zero pointer, so Dispose can run more than once.
            Marshal.FreeHGlobal(_data);
            _data = IntPtr.Zero;
        }

        public Account LookupAccountSid(string serverName)
        {
            uint uNameSize = 0;
            uint uReferencedDomainNameSize = 0;
            Win32Api.SID_NAME_USE accountType;

            // Call first to determine sizes of output strings.
            NativeMethods.LookupAccountSidW(serverName, _data, IntPtr.Zero, ref uNameSize, IntPtr.Zero, ref uReferencedDomainNameSize, out accountType);
            // The first call passes zero sizes so that it fails and reports the needed lengths in
            // characters. Any error other than ERROR_INSUFFICIENT_BUFFER, such as an unknown SID,
            // yields null.
            if (Marshal.GetLastWin32Error() != (int)Win32Api.ERROR_INSUFFICIENT_BUFFER)
            {
                // Some error? Maybe invalid sid
                return null;
            }
            IntPtr name = IntPtr.Zero;
            try
            {
                // Sizes are counted in UTF-16 characters, so each is multiplied by sizeof(char),
                // which is 2; a name of 8 characters including its terminator gets 16 bytes.
                name = Marshal.AllocHGlobal((int)uNameSize * sizeof(char));
                IntPtr refDomainName = IntPtr.Zero;

                try
                {
                    refDomainName = Marshal.AllocHGlobal((int)uReferencedDomainNameSize * sizeof(char));

                    // Call again to get actual data
                    bool bSuccess = NativeMethods.LookupAccountSidW(serverName, _data, name, ref uNameSize, refDomainName, ref uReferencedDomainNameSize, out accountType);
                    // A failure on the second call also gives null. The nested finally blocks free
                    // both buffers on every path, including exceptions.
                    if (bSuccess)
                    {
                        return new Account(Marshal.PtrToStringUni(name), Marshal.PtrToStringUni(refDomainName), accountType);
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(refDomainName);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        public override string ToString()
        {
            IntPtr ptrSidString;

            // On failure the result is an empty string. On success the native buffer is copied to
            // a managed string and then released with LocalFree, which is how the output of
            // ConvertSidToStringSidW is freed.
            if (!NativeMethods.ConvertSidToStringSidW(_data, out ptrSidString))
                return string.Empty;

            try
            {
                return Marshal.PtrToStringUni(ptrSidString);
            }
            finally
            {
                NativeMethods.LocalFree(ptrSidString);
            }
        }

        private void Init(IntPtr ptr)
        {
            if (!NativeMethods.IsValidSid(ptr))
            {
                Marshal.FreeHGlobal(ptr);
                throw new ArgumentException("Invalid Sid");
            }

            _data = ptr;
        }
    }

#pragma warning restore 0659
}
