/*
 * Walks registered PIM folders on a background thread and hands their folders and address-book
 * items to a caller one at a time through a shared queue. Callers register roots with AddTask. The
 * first GetNext or Dequeue call starts the worker, which reads the task list once, so roots are
 * registered before that call. The worker enqueues each folder before its items and subfolders,
 * depth first, and closes the queue when the scan ends.
 */
using System;
using System.Collections;
using System.Threading;
using SyriFen.Application;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM
{
    public class ContactIterator
    {
        /// <summary>
        /// One root to scan; Recursive decides whether Folder's subfolders are scanned too.
        /// </summary>
        private class Task
        {
            public IFolder Folder;
            public bool Recursive;
        }

        private readonly ArrayList tasks = new ArrayList();

        private readonly RichQueue items = new RichQueue(32);
        private Thread thread;
        private readonly object sync = new object();

        /// <summary>
        /// Starts the worker on first use, then dequeues past folders and other non-contact objects
        /// until an IAddressBookItem arrives; a null from the queue ends the loop and yields null.
        /// </summary>
        public IAddressBookItem GetNext()
        {
            lock (sync)
            {
                // The check runs under sync so that two concurrent first callers start only one
                // worker.
                if (thread == null)
                {
                    thread = new Thread(new ThreadStart(Main));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }

            while (true)
            {
                object item = items.Dequeue();
                if (item == null)
                    break;
                IAddressBookItem book = item as IAddressBookItem;
                if (book != null)
                    return book;
            }

            return null;
        }

        public object Dequeue()
        {
            lock (sync)
            {
                if (thread == null)
                {
                    thread = new Thread(new ThreadStart(Main));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }

            return items.Dequeue();
        }

        public void AddTask(IFolder folder, bool recursive)
        {
            Task task = new Task();
            task.Folder = folder;
            task.Recursive = recursive;
            tasks.Add(task);
        }

        private void Enqueue(object item)
        {
            items.Enqueue(item);
        }

        private void ScanItems(ICollection items)
        {
            foreach (object item in items)
                Enqueue(item);
        }

        /// <summary>
        /// Folders below a root are always scanned recursively, whatever the root task's Recursive
        /// flag says.
        /// </summary>
        private void ScanFolders(ICollection folders)
        {
            foreach (IFolder folder in folders)
            {
                Enqueue(folder);
                ScanFolder(folder, true);
            }
        }

        private void ScanFolder(IFolder folder, bool recursive)
        {
            // A discarded folder has already been enqueued by its caller, but its items and
            // subfolders are skipped.
            if (PIMTools.ShouldDiscardFolder(folder))
                return;

            if (folder.FolderType == FolderType.AddressBook)
                ScanItems(folder.Items);

            if (recursive)
                ScanFolders(folder.Folders);
        }

        private void ScanTasks()
        {
            foreach (Task task in tasks)
            {
                Enqueue(task.Folder);
                ScanFolder(task.Folder, task.Recursive);
            }
        }

        private void Main()
        {
            try
            {
                // A QueueDoneException ends the scan quietly.
                ScanTasks();
            }
            catch(QueueDoneException)
            {
            }
            catch(Exception ex)
            {
                // Any other failure is logged and shown as a warning; the language is set on this
                // worker thread first so the message uses the current language.
                Log.LogException("PIM", ex);
                LanguageService svc = ((LanguageService)(SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(LanguageService).FullName)));
                svc.SetCurrentLanguageOnThread(Thread.CurrentThread);
                MessageHelper.ShowModalMessage("warninglowercase", "warninguppercase", "warningpimreadingfailure", string.Empty, ResourceHelper.GetResourceManager());
            }
            finally
            {
                // Runs on success and on failure alike, so the queue is closed however the scan
                // ends.
                items.Close();
            }
        }

        public void Dispose()
        {
            items.Close();

            lock (sync)
            {
                if (thread != null)
                    thread.Join();
            }
        }
    }
}
