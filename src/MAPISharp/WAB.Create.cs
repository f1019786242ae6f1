namespace MAPISharp
{
    using System;
    using MAPISharp.Internals;

    public partial class WAB
    {
        /// <summary>
        /// Loads the WAB DLL at dll and opens it with WABOpen(lppAdrBook, lppWABObject, lpWP,
        /// Reserved2); the address book it gives is the object returned.
        /// </summary>
        internal static unsafe IMAPIAddressBook Create(char* dll)
        {
            IntPtr module = Error.Load(dll);
            delegate* unmanaged[Stdcall]<IAddrBook**, IWABObject**, void*, int, int> open =
                (delegate* unmanaged[Stdcall]<IAddrBook**, IWABObject**, void*, int, int>)Error.GetProc(module, "WABOpen", 16);

            IAddrBook* ab = null;
            IWABObject* wo = null;
            int hr = open(&ab, &wo, null, 0);
            if(hr < 0) Error.Raise(hr, null);
            return new MAPIAddressBook(new WABObject(wo, ab), ab);
        }
    }
}
