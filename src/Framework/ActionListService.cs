using System;
using System.Collections;
using System.ComponentModel;

using SyriFen.BootStrapper;

namespace SyriFen.Framework
{
	/// <summary>
	/// Named actions: a part registers a handler under a name, any other part runs it by name.
	/// </summary>
	[Bootable(BootableType.Service)]
	public sealed class ActionListService : StandardService, IBootable
	{
		public delegate void ActionHandler(object initiator, params object[] args);

		private class ActionListItem
		{
			public readonly ActionHandler Handler;
			public readonly ISynchronizeInvoke SynchronizeInvoke;

			public ActionListItem(ActionHandler handler, ISynchronizeInvoke synchronizeInvoke)
			{
				Handler = handler;
				SynchronizeInvoke = synchronizeInvoke;
			}
		}

		private static ActionListService instance;
		private Hashtable actions;

		private ActionListService()
		{
		}

		public static ActionListService Instance
		{
			get
			{
				lock (typeof(ActionListService))
				{
					if (instance == null)
					{
						instance = new ActionListService();
					}
					return instance;
				}
			}
		}

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Action List"; }
		}

		void IBootable.Initialize()
		{
			lock (this)
			{
				if (!started)
				{
					actions = new Hashtable();
					App.ServiceRegistry.Add(GetType().FullName, this);
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock (this)
			{
				if (started)
				{
					App.ServiceRegistry.Remove(GetType().FullName);
					actions = null;
					started = false;
				}
			}
		}

		#endregion

		#region Methods

		public void RegisterAction(string actionName, ActionHandler actionHandler)
		{
			RegisterAction(actionName, actionHandler, null);
		}

		/// <summary>
		/// A handler given a synchronizing object runs on that object's thread.
		/// </summary>
		public void RegisterAction(string actionName, ActionHandler actionHandler, ISynchronizeInvoke synchronizeInvoke)
		{
			CheckArguments(actionName);
			if (actionHandler == null)
			{
				throw new ArgumentNullException("actionHandler");
			}
			lock (this)
			{
				actions[actionName] = new ActionListItem(actionHandler, synchronizeInvoke);
			}
		}

		public void UnregisterAction(string actionName)
		{
			CheckArguments(actionName);
			lock (this)
			{
				actions.Remove(actionName);
			}
		}

		/// <summary>
		/// An unknown name does nothing.
		/// </summary>
		public void ExecuteAction(string actionName, object sender, params object[] args)
		{
			CheckArguments(actionName);
			ActionListItem item;
			lock (this)
			{
				item = actions[actionName] as ActionListItem;
			}
			if (item == null)
			{
				return;
			}
			if (item.SynchronizeInvoke == null)
			{
				item.Handler(sender, args);
				return;
			}
			item.SynchronizeInvoke.Invoke(item.Handler, new object[] {sender, args});
		}

		/// <summary>
		/// Runs the handler on the calling thread, whatever object it was registered with.
		/// </summary>
		public void ExecuteActionOnMyThread(string actionName, object sender, params object[] args)
		{
			CheckArguments(actionName);
			ActionListItem item;
			lock (this)
			{
				item = actions[actionName] as ActionListItem;
			}
			if (item != null)
			{
				item.Handler(sender, args);
			}
		}

		private void CheckArguments(string actionName)
		{
			if (actionName == null || actionName.Length == 0)
			{
				throw new ArgumentNullException("actionName");
			}
			if (!started)
			{
				throw new InvalidOperationException("The action list service is not started.");
			}
		}

		#endregion
	}
}
