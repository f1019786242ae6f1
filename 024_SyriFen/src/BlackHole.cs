using System;
using System.Runtime.Serialization;

namespace SyriFen.Library
{
	/// <summary>
	/// Base of the types that stand for saved types which no longer exist. A stream holding an
	/// old object still loads: the object's data is read into the stand-in and dropped there.
	/// </summary>
	[Serializable]
	public class BlackHole : ISerializable
	{
		public BlackHole()
		{
		}

		/// <summary>
		/// Takes the saved members of the old object; none of them is kept.
		/// </summary>
		protected void SetObjectData(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// A stand-in is saved as itself, without data.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(this.GetType());
		}
	}
}
