/*
 * A per-key flag holder; Clone copies readOnly into a new instance, so a cloned Brand shares no
 * Attributes objects.
 */
using System;

namespace SyriFen.Branding
{
	[Serializable]
	public class Attributes : ICloneable
	{
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; } }

		public object Clone()
		{
			Attributes atts = new Attributes();
			atts.readOnly = this.readOnly;
			return atts;
		}
		private bool readOnly;
	}
}
