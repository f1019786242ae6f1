using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Tells which operation changed the contact store, the IDs of the contacts or groups it
	/// touched, the groups involved and the context it ran in.
	/// </summary>
	public class PIMChangedEventArgs : EventArgs
	{
		private readonly Operation operation;
		private readonly int[] ids;
		private readonly int groupId;
		private readonly int destinationGroupId;
		private readonly OperationContext operationContext;

		public PIMChangedEventArgs(Operation operation, int[] ids)
			: this(operation, ids, -1, -1, OperationContext.DontCare) {}
		public PIMChangedEventArgs(Operation operation, int[] ids, int groupId)
			: this(operation, ids, groupId, -1, OperationContext.DontCare) {}
		public PIMChangedEventArgs(Operation operation, int[] ids, OperationContext opContext)
			: this(operation, ids, -1, -1, opContext) {}
		public PIMChangedEventArgs(Operation operation, int[] ids, int groupId, OperationContext opContext)
			: this(operation, ids, groupId, -1, opContext) {}
		/// <param name="groupId">The group the operation acted in; for moves, the source group.</param>
		/// <param name="destinationGroupId">For moves, the destination group; otherwise -1.</param>
		public PIMChangedEventArgs(Operation operation, int[] ids, int groupId, int destinationGroupId, OperationContext opContext)
		{
			this.operation = operation;
			this.ids = (ids == null) ? new int[0] : ids;
			this.groupId = groupId;
			this.destinationGroupId = destinationGroupId;
			this.operationContext = opContext;
		}

		public Operation Operation { get { return operation; } }
		public int[] IDs { get { return ids; } }
		public int GroupId { get { return groupId; } }
		public int DestinationGroupId { get { return destinationGroupId; } }
		public OperationContext OperationContext { get { return operationContext; } }
	}
}
