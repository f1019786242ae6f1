namespace SyriFen.Library
{
	/// <summary>
	/// A method run by an InterruptableMethodInvoker; it polls the invoker to learn whether a
	/// newer call wants it to stop.
	/// </summary>
	public delegate void InterruptableMethod(InterruptableMethodInvoker invoker);
}
