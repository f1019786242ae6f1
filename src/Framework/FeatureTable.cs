using System.Collections;

namespace SyriFen.Framework
{
	/// <summary>
	/// The licensed features by id. An id that was never set reads as neither available nor
	/// enabled.
	/// </summary>
	public sealed class FeatureTable
	{
		public class Entry
		{
			private readonly bool available;
			private readonly bool enabled;

			public Entry(bool available, bool enabled)
			{
				this.available = available;
				this.enabled = enabled;
			}

			public bool Available
			{
				get { return available; }
			}

			public bool Enabled
			{
				get { return enabled; }
			}
		}

		private static readonly Entry NonAvailableFeature = new Entry(false, false);
		private readonly Hashtable featureTable = new Hashtable();

		public Entry this[int featureId]
		{
			get
			{
				lock (this)
				{
					Entry entry = featureTable[featureId] as Entry;
					return entry != null ? entry : NonAvailableFeature;
				}
			}
			set
			{
				lock (this)
				{
					featureTable[featureId] = value;
				}
			}
		}

		/// <summary>
		/// A copy of the table, keyed by feature id.
		/// </summary>
		public Hashtable Features
		{
			get
			{
				lock (this)
				{
					return (Hashtable) featureTable.Clone();
				}
			}
		}
	}
}
