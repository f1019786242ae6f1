/*
 * Public entry points that turn a module name into a native char buffer for building the MAPI
 * system or a WAB address book, plus a static shutdown of the viewer thread.
 */
namespace MAPISharp
{
    public class MAPI
    {
        /// <summary>
        /// The native copy of mod only has to outlive the MAPISystem constructor; the finally frees
        /// it on success and on exception alike.
        /// </summary>
        public static unsafe IMAPISystem Create(string mod)
        {
            char *_mod = null;

            try
            {
                _mod = Error.AllocString(mod);
                return new MAPISystem(_mod);
            }
            finally
            {
                Error.FreeString(_mod);
            }
        }

        public static IMAPISystem Create()
        {
            // Uses the default module name when no name is given.
            return Create("MAPI32.DLL");
        }
    }

    public partial class WAB
    {
        /// <summary>
        /// Follows the same allocate, call, free-in-finally pattern as MAPI.Create, passing the
        /// buffer to the char* overload.
        /// </summary>
        public static unsafe IMAPIAddressBook Create(string dll)
        {
            char* _dll = null;

            try
            {
                _dll = Error.AllocString(dll);
                return Create(_dll);
            }
            finally
            {
                Error.FreeString(_dll);
            }
        }
    }

    public abstract partial class MAPIViewer
    {
        static unsafe MAPIViewer()
        {
            sync = new object();
            hThread = null;
        }

        public abstract void Invoke();

        /// <summary>
        /// Under the sync lock, it posts a message to the viewer thread, waits on the thread
        /// handle, closes the handle and clears hThread, so later calls find null and do nothing.
        /// </summary>
        public static unsafe void Shutdown()
        {
            try
            {
                System.Threading.Monitor.Enter(sync);

                if(hThread != null)
                {
                    Error.PostThreadMessageA(dwThreadID, 0x0012, 0, 0);
                    Error.WaitForSingleObject(hThread, 0xFFFFFFFF);
                    Error.CloseHandle(hThread);
                    hThread = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(sync);
            }
        }

        private static object sync;
        private static unsafe void *hThread;
        private static uint dwThreadID;
    }
}
