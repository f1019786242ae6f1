namespace SyriFen.Application
{
	using System;
	using System.Runtime.Remoting.Messaging;
	using System.Windows.Forms;
	using System.Collections;


	/// <summary>
	/// Table of available features
	/// </summary>
	public sealed class FeatureTable
	{
		/// <summary>
		/// This shared entry is returned for every id that is not in the table. It reports not
		/// available and not enabled.
		/// </summary>
		private static FeatureTableEntry NonAvailableFeature = new FeatureTableEntry(false, false);
		private Hashtable featureTable = new Hashtable();
		
		private delegate void DelegateInvoker(Delegate d, object[] args);

		/// <summary>
		/// Invokes a delegate asynchronously
		/// </summary>
		/// <param name="d"></param>
		/// <param name="args"></param>
		[OneWay]
		private static void InvokeDelegate(Delegate d, object[] args)
		{
			d.DynamicInvoke(args);
		}

		private void OnChanged(FeatureTableChangedEventArgs args)
		{
			if (this.Changed == null)
			{
				return;
			}

			// Each subscriber is invoked on its own thread-pool call, so a setter holding the lock
			// never runs handler code, and handlers may run after the table has changed again.
			foreach (Delegate subscriberDelegate in this.Changed.GetInvocationList())
			{
				DelegateInvoker invoker = new DelegateInvoker(InvokeDelegate);

				// Since all OnChanged events must be called asynchronously 
				// so that its safe for the calling thread/event
				// We don't wait on this invocation of the delegate
				invoker.BeginInvoke(subscriberDelegate, new object[] {this, args}, null, null);
			}
		}
		
		/// <summary>
		/// Notification whenever a table entry is modified
		/// </summary>
		public event ChangedEventHandler Changed;

		/// <summary>
		/// Gets the feature entry for the specified feaureId
		/// </summary>
		public FeatureTableEntry this[int featureId]
		{
			get
			{
				FeatureTableEntry returnValue;

				lock (this)
				{
					if (!this.featureTable.ContainsKey(featureId))
					{
						returnValue = NonAvailableFeature;
					}
					else
					{
						returnValue = featureTable[featureId] as FeatureTableEntry;
					}
				}
				return returnValue;
			}

			set
			{
				// thread safety
				lock (this)
				{
					OperationType operationType;

					if (this.featureTable.ContainsKey(featureId))
					{
						operationType = OperationType.FeatureUpdated;
					}
					else
					{
						operationType = OperationType.FeatureAdded;
					}

					this.featureTable[featureId] = value;
					// The event is raised inside the lock, so notifications are queued in the same
					// order as the changes.
					this.OnChanged(new FeatureTableChangedEventArgs(operationType, featureId));
				}
			}
		}
		
		/// <summary>
		/// Remove the specified featureId from the table
		/// </summary>
		internal void Remove(int featureId)
		{
			lock (this)
			{
				if (this.featureTable.ContainsKey(featureId))
				{
					this.featureTable.Remove(featureId);
					this.OnChanged(new FeatureTableChangedEventArgs(OperationType.FeatureRemoved, featureId));
				}
			}
		}

		/// <summary>
		/// Gets a hashtable with all the features
		/// This value is a clone and is therefore read only
		/// The key is the featureId and the value is a
		/// FeatureTableEntry class instance
		/// </summary>
		public Hashtable Features
		{
			get
			{
				Hashtable readOnlyTable;
				lock (this)
				{
					// This is a shallow copy: the keys and the FeatureTableEntry objects are
					// shared with the live table.
					readOnlyTable = this.featureTable.Clone() as Hashtable;
				}
				return readOnlyTable;
			}
		}
	}
}
