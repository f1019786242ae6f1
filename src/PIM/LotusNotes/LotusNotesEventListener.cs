/*
 * Listens on a Win32 mailslot for change notices about Notes address book entries and passes them
 * on to the matching cached items. Start creates the mailslot and a background thread that runs
 * ProcessingLoop, which blocks in Wait, reads each message with Receive and hands the text to
 * ProcessLotusNotesEvent. That method looks up the ids in ItemPool, a public table guarded by its
 * SyncRoot. It fires change notices and drops deleted entries, or asks the Notes source to rebuild
 * its session when no id matched. Stop sets the shared stop flag, waits for the thread to finish
 * and only then closes the mailslot.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Threading;

using System.Runtime.InteropServices;

using MAPISharp;
using Domino;

using Microsoft.Win32;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;
using System.Management;

namespace SyriFen.PIM.LotusNotes
{
   internal class LotusNotesEventListener
   {
      private Thread eventThread;
      private readonly Hashtable itemPool;
      private bool stop;

      private LotusNotesEventListener()
      {
         this.itemPool = new Hashtable();
      }

      /// <summary>
      /// The instance is created on first access and reused from then on.
      /// </summary>
      public static LotusNotesEventListener Instance
      {
         get
         {
            if( instance == null )
            {
               instance = new LotusNotesEventListener();
            }

            return instance;
         }
      }

      /// <summary>
      /// A message holds space-separated words: a verb, "update" or "delete" in any letter case,
      /// then one or more entry ids. For "delete abc", the key is the lower-cased lotusnotes ID for
      /// "AddressBookEntry/abc"; any item cached under that key gets FireChanged(true) and is
      /// removed from the pool. Other verbs, and messages with no id, are ignored.
      /// </summary>
      private void ProcessLotusNotesEvent(string eventString)
      {
         string[] items = eventString.Split(' ');
         if (items.Length < 2)
            return;

         if (string.Compare(items[0], "update", true) != 0 && string.Compare(items[0], "delete", true) != 0)
            return;

         // The pool's SyncRoot is held for the whole message, so other code that locks it sees
         // either none or all of one message's changes.
         lock (ItemPool.SyncRoot)
         {
            bool found = false;
            for (int i = 1; i < items.Length; i++)
            {
               string key = PIMID.BuildID("lotusnotes", "AddressBookEntry/" + items[i]);
               // Lookups only succeed if the pool keys are stored in invariant lower case.
               key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
               AddressBookItem item = this.ItemPool[key] as AddressBookItem;
               if (item != null)
               {
                  item.FireChanged(string.Compare(items[0], "delete", true) == 0);
                  found = true;

                  if (string.Compare(items[0], "delete", true) == 0)
                  {
                     this.ItemPool.Remove(key);
                  }
               }
            }

            // A notice that matches no cached item makes the Notes source rebuild its session
            // instead of being dropped.
            if (!found)
            {
               SyriFen.PIM.LotusNotes.PIMSource notesSource = PIMSources.LotusNotes as SyriFen.PIM.LotusNotes.PIMSource;
               if (notesSource != null)
               {
                  notesSource.RecreateSession();
               }
            }
         }
      }

      /// <summary>
      /// The event processing thread loop.
      /// Runs until a stop is requested.
      /// </summary>
      private void ProcessingLoop()
      {
         // Passing the field by reference lets Stop end the wait from another thread. Any
         // exception while reading or handling a message is logged, and the loop goes back to
         // waiting.
         while (mailSlot.Wait(ref stop))
         {
            try
            {
               string xmlBuffer;
               mailSlot.Receive(out xmlBuffer);
               ProcessLotusNotesEvent(xmlBuffer);
            }
            catch (Exception exception)
            {
               Log.LogException("PIM", exception);
            }
         }
      }

      public Hashtable ItemPool
      {
         get
         {
            return this.itemPool;
         }
      }

      /// <summary>
      /// Does nothing while a thread is already running; if the mailslot cannot be created, no
      /// thread starts and no events arrive.
      /// </summary>
      public void Start()
      {
         if (this.eventThread == null)
         {
            this.mailSlot = new MailslotStream("SyriFen.Mailslot.LotusNotesSync", true);
            if (this.mailSlot.IsMailslotCreated)
            {
               stop = false;
               this.eventThread = new Thread(new ThreadStart(ProcessingLoop));
               this.eventThread.Start();
            }
         }
      }

      public void Stop()
      {
         if (this.eventThread != null)
         {
            this.itemPool.Clear();
            stop = true;
            // Join waits for the loop to leave Wait, so the handle is only closed once the thread
            // no longer reads from it.
            this.eventThread.Join();
            this.eventThread = null;

            this.mailSlot.Close();
         }
      }

      /// <summary>
      /// Wrapper for Win32 mailslot operations.
      /// </summary>
      private class MailslotStream : MemoryStream
      {
         const int InvalidHandle = -1;

         IntPtr handle;

         /// <summary>
         /// Create a mailslot stream.
         /// </summary>
         /// <param name="name">Mailslot name</param>
         /// <param name="create">true to create</param>
         public MailslotStream( string name, bool create )
         {
            // The name becomes a local mailslot path of the form \\.\mailslot\name.
            name = @"\\.\mailslot\" + name;

            if ( create )
            {
               // A size of zero allows messages of any size, and 200 is the read timeout in
               // milliseconds, which limits how long each read in Wait blocks.
               handle = CreateMailslot( name, (uint)0, 200, IntPtr.Zero );
            }
            else
            {
               // This branch opens an existing mailslot for writing, as a sender would.
               handle = CreateFile( name, FileAccess.Write, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero );
            }

            if ( !IsMailslotCreated )
            {
               Log.LogError("PIM", "Failed to create mailslot for LotusNotes, error code=" + GetLastError() );
            }
         }

         public bool IsMailslotCreated
         {
            get
            {
               // Both Win32 calls return a handle of -1 on failure, which is what this compares
               // against.
               return handle != (IntPtr)InvalidHandle;
            }
         }

         /// <summary>
         /// Close the mailslot.
         /// </summary>
         public override void Close()
         {
            CloseHandle( handle );
            // Resetting the handle makes IsMailslotCreated return false after closing.
            handle = new IntPtr( InvalidHandle );
         }

         /// <summary>
         /// Load the pending mailslot message into the buffer.
         /// </summary>
         /// <exception cref="InvalidOperationException">If anything goes wrong</exception>
         public void Load()
         {
            int size = 0; // data size

            // GetMailslotInfo reports the size of the next waiting message; a negative size means
            // no message is waiting, and that case throws, as a failed call or a failed read does.
            if ( GetMailslotInfo( handle, IntPtr.Zero, ref size, IntPtr.Zero, IntPtr.Zero ) )
            {
               if ( size >= 0 )
               {
                  // The stream is resized to the message before its buffer is filled directly, so
                  // Length equals the message size afterwards.
                  SetLength( size );

                  int read = 0;

                  byte[] data = GetBuffer();

                  if ( ReadFile( handle, data, size, ref read, IntPtr.Zero ) )
                  {
                     Position = 0;
                  }
                  else
                  {
                     throw new InvalidOperationException();
                  }
               }
               else
               {
                  throw new InvalidOperationException();
               }
            }
            else
            {
               throw new InvalidOperationException();
            }
         }

         /// <summary>
         /// Wait for data to show up in the mailslot.
         /// This is a blocking call and will only cancel when the stop
         /// parameter reference is set to true.
         /// </summary>
         /// <param name="stop">A ref to a external bool that when set to true causes wait to return</param>
         /// <returns>true if signaled</returns>
         public bool Wait( ref bool stop )
         {
            while ( !stop )
            {
               // A zero-length read blocks until a message arrives or the read timeout passes. A
               // last error of 121 loops back to check stop again, and any other outcome counts as
               // a message being ready.
               ReadFile( handle, null, 0, IntPtr.Zero, IntPtr.Zero );

               if ( GetLastError() != 121 ) 
               {
                  return true;
               }
            }
            // false only comes back once stop has been set.
            return false;
         }

         /// <summary>
         /// Receive a string from the mailslot, without its trailing byte.
         /// Returns null if the message is empty.
         /// </summary>
         /// <param name="str"></param>
         public void Receive(out string str)
         {
            Load();

            if ( Length > 0 )
            {
               byte[] buffer = GetBuffer();
               str = encoding.GetString( buffer, 0, (int)Length - 1 );
            }
            else
            {
               str = null;
            }
         }


         static readonly Encoding encoding = System.Text.Encoding.UTF8;

         [DllImport("KERNEL32.DLL",EntryPoint="CreateFile",SetLastError=true)]
         static extern IntPtr CreateFile( string name, FileAccess access, FileShare shareing, IntPtr secattr, FileMode mode, int attr, IntPtr template); 

         [DllImport("KERNEL32.DLL",EntryPoint="CreateMailslot",SetLastError=true)] 
         static extern IntPtr CreateMailslot( string name, uint size, int timeout, IntPtr secattr);

         [DllImport("KERNEL32.DLL",EntryPoint="ReadFile")]
         static extern bool ReadFile( IntPtr handle, byte[] buf, int len, ref int wlen,IntPtr overlapped );

         [DllImport("KERNEL32.DLL",EntryPoint="ReadFile",SetLastError=true)]
         static extern bool ReadFile( IntPtr handle, byte[] buf, int len, IntPtr wlen, IntPtr overlapped );

         [DllImport("KERNEL32.DLL",EntryPoint="WriteFile")]
         static extern bool WriteFile( IntPtr handle, byte[] buf, int len, ref int wlen, IntPtr overlapped );

         [DllImport("KERNEL32.DLL",EntryPoint="GetMailslotInfo")]
         static extern bool GetMailslotInfo( IntPtr handle, IntPtr max, ref int size, IntPtr count, IntPtr timeout );

         [DllImport("KERNEL32.DLL",EntryPoint="CloseHandle")]
         static extern bool CloseHandle( IntPtr handle );

         // The error the last call above left (they set it), as the runtime keeps it for this thread.
         static int GetLastError() { return Marshal.GetLastWin32Error(); }

         const string KernelDLL = "KERNEL32.DLL";
      }

      private static LotusNotesEventListener instance;
      private MailslotStream mailSlot;
   }
}
