/*
 * Keeps a table of named callbacks that other code registers and later triggers by name, running
 * as a bootable service. Initialize creates the table and registers the service in
 * App.ServiceRegistry; Shutdown unregisters it and drops the table. Every public method throws
 * while the service is not started. A callback may carry an ISynchronizeInvoke, and ExecuteAction
 * then marshals the call through it instead of running it on the caller's thread. Locking the
 * service instance guards access to the table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using SyriFen.Application;
using SyriFen.Application.BootStrapper;

namespace SyriFen.Services
{
  [Bootable(BootableType.Service)]
  public sealed class ActionListService : IBootable
  {
    #region private members
    private bool                    m_started;
    private Hashtable               m_actions;
    #endregion

    #region class ActionListItem
    /// <summary>
    /// Pairs a handler with its optional invoker; both are fixed at construction.
    /// </summary>
    private class ActionListItem
    {
      public ActionListItem(ActionHandler handler, ISynchronizeInvoke synchronizeInvoke)
      {
        this.handler = handler;
        this.synchronizeInvoke = synchronizeInvoke;
      }
      public ActionHandler Handler{get{return handler;}}
      public ISynchronizeInvoke SynchronizeInvoke{get{return synchronizeInvoke;}}
      private ActionHandler handler;
      private ISynchronizeInvoke synchronizeInvoke;
    }
    #endregion

    #region Constructor
    public ActionListService() {}
    #endregion

    public delegate void ActionHandler(object initiator, params object[] args);

    #region IBootable Members
    void IBootable.Initialize()
    {
      lock(this)
      {
        // Repeat calls do nothing, so an existing table is never replaced.
        if(m_started == false)
        {
          m_actions = new Hashtable();
          App.ServiceRegistry.Register(GetType().FullName, this);
          m_started = true;
        }//if
      }//lock
    }//Initialize

    void IBootable.Shutdown()
    {
      lock(this)
      {
        if(m_started == true)
        {
          App.ServiceRegistry.Unregister(GetType().FullName);
          // Dropping the table discards every registration, so a later Initialize starts empty.
          m_actions = null;
          m_started = false;
        }//if
      }//lock
    }//Shutdown

    string IBootable.Id
    {
      get {return "Action List";}
    }
    #endregion

    #region Methods
    public void RegisterAction(string actionName, ActionHandler actionHandler)
    {
      RegisterAction(actionName, actionHandler, null);
    }//RegisterAction

    public void RegisterAction(string actionName, ActionHandler actionHandler, ISynchronizeInvoke synchronizeInvoke)
    {
      ExceptionHelper.ThrowIfStringNullOrEmpty(actionName, "actionName");
      ExceptionHelper.ThrowIfObjectNull(actionHandler, "actionHandler");
      ExceptionHelper.ThrowInvalidOperationException(m_started == false, "InvalidOperationException.ServiceNotStarted");
      
      lock(this)
      {
        ActionListItem alitem = new ActionListItem(actionHandler, synchronizeInvoke);
        // Indexer assignment replaces any handler already registered under the same name instead
        // of throwing.
        m_actions[actionName] = alitem;
      }//lock
    }//RegisterAction

    public void UnregisterAction(string actionName)
    {
      ExceptionHelper.ThrowIfStringNullOrEmpty(actionName, "actionName");
      ExceptionHelper.ThrowInvalidOperationException(m_started == false, "InvalidOperationException.ServiceNotStarted");
      
      lock(this)
      {
        // Hashtable.Remove ignores a name that was never registered.
        m_actions.Remove(actionName);
      }//lock
    }//UnregisterAction

    public void ExecuteAction(string actionName, object sender, params object[] args)
    {
      ExceptionHelper.ThrowIfStringNullOrEmpty(actionName, "actionName");
      ExceptionHelper.ThrowInvalidOperationException(m_started == false, "InvalidOperationException.ServiceNotStarted");
      
      ActionListItem actionListItem;
      lock(this)
      {
        // Unknown names are ignored rather than reported.
        if(m_actions.Contains(actionName) == false) return;
        actionListItem = m_actions[actionName] as ActionListItem;
      }//lock
        
      // The item is read under the lock but invoked after the lock is released, so a handler
      // marshaled to another thread can call this service without waiting on this lock.
      if(actionListItem.SynchronizeInvoke == null)
      {
        actionListItem.Handler(sender, args);
        return;
      }//if
      // Invoke blocks until the handler has run on the invoker's thread; sender and the args array
      // become the two delegate arguments.
      actionListItem.SynchronizeInvoke.Invoke(actionListItem.Handler, new object[]{sender, args});
    }//ExecuteAction

    public void ExecuteActionOnMyThread(string actionName, object sender, params object[] args)
    {
      ExceptionHelper.ThrowIfStringNullOrEmpty(actionName, "actionName");
      ExceptionHelper.ThrowInvalidOperationException(m_started == false, "InvalidOperationException.ServiceNotStarted");
      
      lock(this)
      {
        if(m_actions.Contains(actionName) == false) return;
        ActionListItem actionListItem = m_actions[actionName] as ActionListItem;
        // The handler runs on the calling thread while the lock is held, and any registered
        // invoker is ignored, so other threads calling this service wait until it returns.
        actionListItem.Handler(sender, args);
      }//lock
    }//ExecuteActionOnMyThread
    #endregion
  }//ActionListService
}//SyriFen.Services
