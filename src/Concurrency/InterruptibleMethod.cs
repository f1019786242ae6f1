/*
 * Signature for a method that is handed an InterruptableMethodInvoker as its only argument.
 */
using SyriFen.Library;

namespace SyriFen.Concurrency
{
	public delegate void InterruptibleMethod(InterruptableMethodInvoker invoker);
}
