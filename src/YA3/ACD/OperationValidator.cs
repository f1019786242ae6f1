using System.Collections;

namespace SyriFen.YA3.ACD
{
	/// <summary>
	/// Tells whether an operation on the agent list is allowed: the first entity is the selected one,
	/// the second the one typed in (null for a removal), the list holds the agents shown.
	/// </summary>
	public delegate bool OperationValidator(ACDEntity currentACDEntity, ACDEntity newACDEntity, ArrayList agents);
}
