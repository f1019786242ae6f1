/*
 * Streams the items of a set of folders to a consumer. AddTask queues folders, either as objects
 * or by ID. The first GetNext starts a worker thread that resolves each folder, walks it and
 * pushes its items into a RichQueue, which the consumer drains. Add all tasks before that first
 * call, because the worker enumerates the task list. Dispose stops the worker and, when the
 * iterator created the view itself, disposes that view too.
 */
using System;
using System.Collections;
using System.Threading;
using App = SyriFen.Application;
namespace SyriFen.PIM
{
	public class ItemIterator : IDisposable
	{
		readonly PIMView view;
		readonly bool viewOwner;
		readonly object sync = new object();
		readonly ArrayList tasks = new ArrayList();
		RichQueue items;
		Thread thread;
		bool disposing;
		class Task
		{
			public string FolderID;
			public IFolder Folder;
			public bool Recursive;
		}
		/// <summary>
		/// Folders queued by ID are looked up on the worker thread. A PIMException is logged and
		/// that task is skipped, while the rest of the scan goes on.
		/// </summary>
		bool Resolve(Task task)
		{
			try
			{
				if (task.Folder == null)
				{
					task.Folder = view.GetObject(task.FolderID) as IFolder;
				}
			}
			catch (PIMException ex)
			{
				App.Log.LogException("ItemIterator", ex);
			}
			return task.Folder != null;
		}
		void ScanTasks()
		{
			foreach (Task task in tasks)
			{
				if (!CanEnqueue)
					break;
				if (Resolve(task))
				{
					ScanFolder(task.Folder, task.Recursive);
				}
			}
		}
		void Main()
		{
			try
			{
				ScanTasks();
			}
			finally
			{
				// Closing the queue in finally marks the end of the stream even when a scan
				// throws.
				items.Close();
			}
		}
		public PIMView View
		{
			get
			{
				return view;
			}
		}
		public ItemIterator(PIMView view, bool viewOwner)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			this.view = view;
			this.viewOwner = viewOwner;
		}
		public ItemIterator(PIMView view) : this(view, false) {}
		public ItemIterator() : this(new PIMView(), true) {}
		public void Dispose()
		{
			lock (sync)
			{
				disposing = true;
			}
			// If no thread was ever started, there is no queue to close and no worker to wait for.
			if (thread != null)
			{
				items.Close();
				thread.Join();
			}
			if (viewOwner)
			{
				view.Dispose();
			}
		}
		~ItemIterator()
		{
			lock (sync)
			{
				disposing = true;
			}
			if (viewOwner)
			{
				view.Dispose();
			}
		}
		public object GetNext()
		{
			lock (sync)
			{
				// Dispose sets disposing under the same lock, so GetNext cannot start a worker
				// after Dispose has run.
				if (!disposing && thread == null)
				{
					items = new RichQueue();
					thread = new Thread(new ThreadStart(Main));
					thread.Start();
				}
			}
			return items.Dequeue();
		}
		public void AddTask(IFolder folder, bool recursive)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}
			Task task = new Task();
			task.FolderID = folder.ID;
			task.Folder = folder;
			task.Recursive = recursive;
			tasks.Add(task);
		}
		public void AddTask(string folder_id, bool recursive)
		{
			if (folder_id == null)
			{
				throw new ArgumentNullException("folder_id");
			}
			Task task = new Task();
			task.FolderID = folder_id;
			task.Recursive = recursive;
			tasks.Add(task);
		}
		protected void Enqueue(object item)
		{
			if (item != null)
			{
                items.Enqueue ( item );
			}
		}
		protected bool CanEnqueue
		{
			get
			{
				return items.CanEnqueue;
			}
		}
		protected virtual void ScanItems(ICollection items)
		{
			foreach (object item in items)
			{
				if (!CanEnqueue)
					break;
				// Entries that are not IItem turn into null here, and Enqueue drops them.
				Enqueue(item as IItem);
			}
		}
		protected virtual void ScanFolder(IFolder folder, bool recursive)
		{
			ScanItems(folder.Items);
			if (recursive)
			{
				ScanFolders(folder.Folders);
			}
		}
		protected virtual void ScanFolders(ICollection folders)
		{
			foreach (IFolder folder in folders)
			{
				if (!CanEnqueue)
					break;
				ScanFolder(folder, true);
			}
		}
	}
}
