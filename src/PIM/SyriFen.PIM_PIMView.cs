using System;
using System.Diagnostics;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;
using SyriFen.Utilities;
using System.Xml.Serialization;
using System.Data;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SyriFen.PIM.Threading;
using System.Security.Permissions;

namespace SyriFen.PIM
{
	/// <summary>
	/// A view is used to access PIM data objects. A view can be thought of
	/// as a window into the sources that are present in the view.
	/// </summary>	
	public sealed class PIMView : PIMViewObject, IDisposable
	{
		#region Life-cycle events

		/// <summary>
		/// Indicate whether no view is bound to the given source.
		/// </summary>
		internal static bool IsSourceFree(PIMViewSource source)
		{
			// Sources stay bound while any open view lists them, so a source is free only when no
			// view in the registry holds it; closed or disposed views drop out of the registry and
			// stop counting.
			foreach(PIMView view in PIMViewObject.views)
				if(view.boundSources.Has(source))
					return false;
			return true;
		}

		internal static void OnSourceAdded(PIMViewSource source)
		{
			// One args object is shared by every view's handlers because it is immutable: source
			// and error are readonly and set only here.
			PIMViewEventArgs e = new PIMViewEventArgs(source, null);
			foreach(PIMView view in PIMViewObject.views)
				Events.RaiseAsync(view.sourceAdded, view, e);
		}

		internal static void OnSourceRemoved(PIMViewSource source)
		{
			PIMViewEventArgs e = new PIMViewEventArgs(source, null);
			foreach(PIMView view in PIMViewObject.views)
				Events.RaiseAsync(view.sourceRemoved, view, e);
		}

		/// <summary>
		/// Only views that have not already bound the source are told it opened, since a view that
		/// bound it caused the open itself.
		/// </summary>
		internal static void OnSourceOpened(PIMViewSource source)
		{
			PIMViewEventArgs e = new PIMViewEventArgs(source, null);
			foreach(PIMView view in PIMViewObject.views)
				if(!view.boundSources.Has(source))
					Events.RaiseAsync(view.sourceOpened, view, e);
		}

		internal static void OnSourceClosed(PIMViewSource source)
		{
			PIMViewEventArgs e = new PIMViewEventArgs(source, null);
			foreach(PIMView view in PIMViewObject.views)
				Events.RaiseAsync(view.sourceClosed, view, e);
		}

		internal static void OnSourceOpenFailure(PIMViewSource source, PIMException ex)
		{
			PIMViewEventArgs e = new PIMViewEventArgs(source, ex);
			foreach(PIMView view in PIMViewObject.views)
				Events.RaiseAsync(view.sourceOpenFailure, view, e);
		}

		/// <summary>
		/// Only views bound to the source hear that it is closing, because only they hold it open
		/// and must release it before the close can finish.
		/// </summary>
		internal static void OnSourceClosing(PIMViewSource source)
		{
			PIMViewEventArgs e = new PIMViewEventArgs(source, null);
			foreach(PIMView view in PIMViewObject.views)
				if(view.boundSources.Has(source))
					Events.RaiseAsync(view.sourceClosing, view, e);
		}
		#endregion

		#region General

		/// <summary>
		/// Create a new view that is not yet bound to any source.
		/// </summary>
		public PIMView()
		{
			// Registering in the shared list is what makes the view live; ThrowIfDisposed treats
			// any view missing from the list as disposed.
			lock(sync)
				views.Add(this);
		}

		/// <summary>
		/// Clone a view. The new view will be bound to all the sources that were attached in the
		/// original view.
		/// </summary>
		/// <param name="view">The view from which to construct a new view.</param>
		public PIMView(PIMView view)
		{
			// The clone copies only the bindings; it neither reopens the sources nor copies the
			// original's event handlers.
			lock(sync)
			{
				views.Add(this);
				foreach(PIMViewSource source in view.boundSources)
                    boundSources.Add(source);
			}
		}

		/// <summary>
		/// Get the underlying PIM object that is represented by the given
		/// ID.
		/// </summary>
		/// <param name="id">An ID representing the object.</param>
		/// <returns>The underlying PIM object.</returns>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="SourceNotKnownException">The given ID is for a source that is not known to the view.</exception>
        /// <exception cref="SourceNotAvailableException">The source for the object is not available.</exception>
        /// <exception cref="ArgumentNullException">The id is <c>null</c>.</exception>
		public object GetObject(string id)
		{
			return GetObject(id, WellKnownObject.NotSpecified);
		}

		/// <summary>
		/// Get the underlying PIM object of the given type from the given source.
		/// </summary>
        /// <param name="source">The source of the object to be returned.</param>
        /// <param name="obj">The type of object.</param>
		/// <returns>The underlying PIM object.</returns>
        /// <exception cref="ArgumentNullException">The source is null.</exception>
        /// <exception cref="ArgumentException">Attempting to retrieve the other type of object (e.g., attempting to retrieve a contact that is actually a resource).</exception>
        /// <exception cref="ArgumentException">Unsupported type of object specified.</exception>
        /// <exception cref="System.Data.DataException">The required object was not present in the data.</exception>
        /// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
        /// <exception cref="SourceNotAvailableException">The source for the object is not available.</exception>
        public object GetObject(PIMViewSource source, WellKnownObject obj)
        {
            lock(sync)
            {
                ThrowIfDisposed();
                if (source == null)
                    throw new ArgumentNullException("source");
                // Binding here opens the source if needed, and an open failure surfaces as
                // SourceNotAvailableException before any object is fetched.
                Open(source);
                return source.UnderlyingSource.GetObject(obj);
            }
        }

		/// <summary>
		/// Get the underlying PIM object that is represented by the given
		/// ID.
		/// </summary>
		/// <param name="id">An ID representing the object.</param>
        /// <param name="obj">The type of object.</param>
		/// <returns>The underlying PIM object.</returns>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="SourceNotKnownException">The given ID is for a source that is not known to the view.</exception>
        /// <exception cref="SourceNotAvailableException">The source for the object is not available.</exception>
        /// <exception cref="ArgumentNullException">The id is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">Attempting to retrieve the other type of object (e.g., attempting to retrieve a contact that is actually a resource).</exception>
        /// <exception cref="ArgumentException">Unsupported type of object specified.</exception>
        /// <exception cref="System.Data.DataException">The required object was not present in the data.</exception>
        public object GetObject(string id, WellKnownObject obj)
        {
            // GetObjectSource already checks disposal and binds the source, so an unknown source
            // name comes back as null and becomes SourceNotKnownException here.
            lock(sync)
            {
                PIMViewSource source = GetObjectSource(id);
                if(source == null)
                    throw new SourceNotKnownException(id);

                switch(obj)
                {
                    // Only this case passes the full ID to the source; every other object type
                    // ignores the unique part of the ID.
                    case WellKnownObject.NotSpecified:
                        return source.UnderlyingSource.GetObject(id);
                    case WellKnownObject.ViewSource:
                        return source;
                    case WellKnownObject.UnderlyingSource:
                        return source.UnderlyingSource;
                    default:
                        return source.UnderlyingSource.GetObject(obj);
                }
            }
        }

		/// <summary>
		/// Get the underlying PIM object that is represented by the given
		/// IDataObject.
		/// </summary>
		/// <param name="dobj">An IDataObject representing the object.</param>
		/// <returns>The underlying PIM object.</returns>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="SourceNotKnownException">The given IDataObject is for a source that is not known to the view.</exception>
        /// <exception cref="SourceNotAvailableException">The source for the object is not available.</exception>
        /// <exception cref="ArgumentNullException">The dobj is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Attempting to retrieve the other type of object (e.g., attempting to retrieve a contact that is actually a resource).</exception>
        public object GetObject(IDataObject dobj)
        {
			return GetObject(dobj, WellKnownObject.NotSpecified);
		}

		/// <summary>
		/// Get the underlying PIM object that is represented by the given
		/// IDataObject.
		/// </summary>
		/// <param name="dobj">An IDataObject representing the object.</param>
		/// <param name="obj">The type of object.</param>
		/// <returns>The underlying PIM object.</returns>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="SourceNotKnownException">The given IDataObject is for a source that is not known to the view.</exception>
        /// <exception cref="SourceNotAvailableException">The source for the object is not available.</exception>
        /// <exception cref="ArgumentNullException">The dobj is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Attempting to retrieve the other type of object (e.g., attempting to retrieve a contact that is actually a resource).</exception>
        /// <exception cref="ArgumentException">Unsupported type of object specified.</exception>
        /// <exception cref="System.Data.DataException">The required object was not present in the data.</exception>
        public object GetObject(IDataObject dobj, WellKnownObject obj)
		{
            lock(sync)
            {
                // The first source that claims the data object wins, in the order of the shared
                // source set.
                PIMViewSource source = GetObjectSource(dobj);
                if(source == null)
                    throw new SourceNotKnownException();

                switch(obj)
                {
                    case WellKnownObject.NotSpecified:
                        return source.UnderlyingSource.GetObject(dobj);
                    case WellKnownObject.ViewSource:
                        return source;
                    case WellKnownObject.UnderlyingSource:
                        return source.UnderlyingSource;
                    default:
                        return source.UnderlyingSource.GetObject(obj);
                }
            }
		}

		/// <summary>
		/// Bind this view to the given PIM view Source, opening the source if
		/// it is not yet bound.
		/// </summary>
		/// <param name="source">The view Source to connect to this view.</param>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
        /// <exception cref="ArgumentNullException">The source is null.</exception>
        public void Bind(PIMViewSource source)
        {
            lock(sync)
            {
                ThrowIfDisposed();
                if(source == null)
                    throw new ArgumentNullException("source");
                Open(source);
            }
        }

		/// <summary>
		/// Release a given PIM source from this view. A source that is waiting to
		/// close finishes closing once no view is bound to it any more.
		/// </summary>
		/// <param name="source">The source that we should no longer view.</param>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
        /// <exception cref="ArgumentNullException">The source is null.</exception>
        public void Release(PIMViewSource source)
        {
            lock(sync)
            {
                ThrowIfDisposed();
                if(source == null)
                    throw new ArgumentNullException("source");
                // Unbinding must come before FinishClosing, because the pending close completes
                // only once no view is bound.
                boundSources.Remove(source);
                source.FinishClosing();
            }
        }

		/// <summary>
		/// Release all sources and make this view useable again.
		/// </summary>
		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
        public void Reset()
        {
            lock(sync)
            {
                ThrowIfDisposed();
                // Every source is polled and not just the ones this view held, since FinishClosing
                // is a no-op unless the source is Closing and free.
                boundSources.Clear();
                // release all pending closes
                foreach(PIMViewSource s in PIMViewObject.sources)
                    s.FinishClosing();
            }
        }

		/// <summary>
		/// Close this view. After closing it will no longer receive source notifications.
		/// </summary>
        /// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
        public void Close()
        {
            lock(sync)
            {
                ThrowIfDisposed();
                // Once removed from the list, later calls on this view throw
                // ObjectDisposedException and the view no longer counts as a binder.
                PIMViewObject.views.Remove(this);
                // release all pending closes
                foreach(PIMViewSource s in PIMViewObject.sources)
                    s.FinishClosing();
            }
        }

		/// <summary>
		/// See <see cref="PIMView.Close"/>. It okay to call Dispose() multiple times.
		/// </summary>
        public void Dispose()
        {
            lock(sync)
            {
                // Checking membership lets Dispose run any number of times, and also after Close,
                // without throwing.
                if(PIMViewObject.views.Has(this))
                {
                    PIMViewObject.views.Remove(this);
                    // release all pending closes
                    foreach(PIMViewSource s in PIMViewObject.sources)
                        s.FinishClosing();
                }
            }
        }

		/// <summary>
		/// Cleanup all views and close all sources. This is mainly for use by unit tests to
		/// cleanly discard all cached objects before re-runing tests. Users of this lib
		/// should not need to call this method.
		/// </summary>
		/// <exception cref="InvalidOperationException">There are more still-open views than there should be.</exception>
        public static void Cleanup()
        {
            lock(sync)
            {
                // Each leftover view is logged with the stack captured at its construction before
                // the method throws, so the leak can be traced.
                foreach(PIMView v in PIMViewObject.views)
                    Log.LogError("PIMView", "View is still open." + v.creationStackTrace);
                if(PIMViewObject.views.Count > 0)
                    throw new InvalidOperationException("Unable to cleanup because there are views remaining.");
                foreach(PIMViewSource source in PIMViewObject.sources)
                    source.CloseNow();
                PIMViewObject.views.Clear();
                PIMViewObject.sources.Clear();
            }
        }
        #endregion

        #region Helpers

        void ThrowIfDisposed()
        {
            if(!PIMViewObject.views.Has(this))
                throw new ObjectDisposedException(this.GetType().FullName);
        }

		/// <exception cref="SourceNotAvailableException">The source is not available.</exception>
        void Open(PIMViewSource source)
		{
			// Already-bound sources return early, so binding the same source twice neither reopens
			// it nor adds a duplicate.
			if (boundSources.Has(source))
				return;
			// Opening with retry false means a source left Closed by a failure or by AutoOpen
			// false is not reopened implicitly.
			source.Open(false);
			boundSources.Add(source);
		}

		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="ArgumentNullException">The given ID is not valid.</exception>
		/// <exception cref="SourceNotAvailableException">The source is not available.</exception>
        PIMViewSource GetObjectSource(string id)
		{
            lock(sync)
            {
                ThrowIfDisposed();
                string sourceName;
                string uniqueId;
                PIMID.ParseID(id, out sourceName, out uniqueId);
                // A name not in the registry gives null rather than an exception, and the caller
                // turns that into SourceNotKnownException.
                PIMViewSource source = (PIMViewSource)PIMViewObject.sources[sourceName];

                if(source != null)
                {
                    try
                    {
                        Open(source);
                    }
                    catch(SourceNotAvailableException)
                    {
                        // The error is rethrown carrying the object ID, so the caller sees which
                        // object could not be reached.
                        throw new SourceNotAvailableException(id);
                    }
                }
                return source;
            }
        }

		/// <exception cref="ObjectDisposedException">The view has already been closed or disposed.</exception>
		/// <exception cref="ArgumentNullException">The given IDataObject is not valid.</exception>
		/// <exception cref="SourceNotAvailableException">The source is not available.</exception>
        PIMViewSource GetObjectSource(IDataObject obj)
        {
            lock(sync)
            {
                ThrowIfDisposed();
                if(obj == null)
                    throw new ArgumentNullException("obj");

                foreach(PIMViewSource source in PIMViewObject.sources)
                {
                    if(source.UnderlyingSource.HasObject(obj))
                    {
                        Open(source);
                        return source;
                    }
                }
                return null;
            }
        }
        #endregion

        #region Instance Data

        readonly PIMViewObject.SourceSet boundSources = new PIMViewObject.SourceSet();
        /// <summary>
        /// Captured at construction only so that Cleanup can report where a leaked view was
        /// created.
        /// </summary>
        readonly StackTrace creationStackTrace = new StackTrace();

        #region Events

        private PIMViewEventHandler sourceAdded;
        private PIMViewEventHandler sourceRemoved;
        private PIMViewEventHandler sourceOpened;
        private PIMViewEventHandler sourceClosed;
        private PIMViewEventHandler sourceOpenFailure;
        private PIMViewEventHandler sourceClosing;

		/// <summary>
		/// Notification that a source was added to the PIM view
		/// system.
		/// </summary>
        public event PIMViewEventHandler SourceAdded
        {
            // Synchronized accessors lock on the view instance, which is a different lock from the
            // static sync used when raising events.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceAdded += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceAdded -= value; }
        }

		/// <summary>
		/// Notification that a source that was previously made known to the
		/// PIM view system has been removed.
		/// </summary>
        public event PIMViewEventHandler SourceRemoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceRemoved += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceRemoved -= value; }
        }

		/// <summary>
		/// Notification that a given PIM view Source was opened successfully. At this
		/// point clients may retrieve data from a PIM source and receive its change events.
		/// </summary>
        public event PIMViewEventHandler SourceOpened
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceOpened += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceOpened -= value; }
        }

		/// <summary>
		/// Notification that a given PIM view Source was closed normally.
		/// </summary>
        public event PIMViewEventHandler SourceClosed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceClosed += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceClosed -= value; }
        }

		/// <summary>
		/// Notification that a given PIM view Source failed to open.
		/// </summary>
		public event PIMViewEventHandler SourceOpenFailure
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceOpenFailure += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceOpenFailure -= value; }
        }

		/// <summary>
		/// Notification that a given PIM view Source bound to this view is
		/// about to close.
		/// </summary>
		public event PIMViewEventHandler SourceClosing
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { sourceClosing += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { sourceClosing -= value; }
        }

		#endregion
        #endregion
    }

    /// <summary>
    /// Contains information about state change of a PIM view
    /// or source.
    /// </summary>
	public class PIMViewEventArgs : EventArgs
	{
		readonly PIMViewSource source;
        readonly PIMException error;

		internal PIMViewEventArgs(PIMViewSource source, PIMException error)
		{
			this.source = source;
            this.error = error;
		}

        /// <summary>
        /// Returns the source that the event concerns.
        /// </summary>
		public PIMViewSource Source
		{
			get {return source;}
		}

        /// <summary>
        /// Returns the error that happened to cause this event. Used for
        /// source open failure events.
        /// </summary>
        public PIMException Error
        {
            get { return error; }
        }
	}
}
