/*
 * Holds a change status with the ids it concerns; an array passed in is copied, so later edits by
 * the caller don't reach the event.
 */
using System;

namespace SyriFen.YA3.Calllog {

	public class ChangeEventArgs {
		public readonly string[] ids;
		public readonly Status status;

		internal ChangeEventArgs(Status status, string id) {
			this.status = status;
			this.ids = new string[] { id };
		}

		internal ChangeEventArgs(Status status, string[] ids) {
			this.status = status;
			this.ids = new string[ids.Length];
			Array.Copy(ids, this.ids, ids.Length);
		}
	}

}
