using System;
using System.Windows.Forms;
using System.Reflection;
using SyriFen.Application;

namespace SyriFen.Utilities {	
    /// <summary>
    /// Handy event helper class
    /// </summary>
    public sealed class Events {

	    private delegate void DelegateInvoker(
		    System.Delegate d, object[] args);

	    private static
		    System.ComponentModel.ISynchronizeInvoke
		    synchronizingObject;

	    private Events(){}

	    private static void InvokeDelegate
		    (System.Delegate sink, object[] args) {

		    // synchronize with the control associated with the sink
		    // if there is one defined
		    if(sink.Target is Control) {
			    if(synchronizingObject != null) {
				    synchronizingObject.Invoke(sink, args);
			    }
		    }
		    else if(Type.GetType("Mono.Runtime") != null &&
			    (sink.Method.MethodImplementationFlags & MethodImplAttributes.Synchronized) != 0) {
			    // Mono's DynamicInvoke skips the lock a synchronized handler takes on .NET
			    // (the call log service's handlers rely on it), so it is taken here
			    lock(sink.Target) {
				    sink.DynamicInvoke(args);
			    }
		    }
		    else {
			    // otherwise no synchronzation
			    sink.DynamicInvoke(args);
		    }
	    }

	    /// <summary>
	    /// Raises an event
	    /// </summary>
	    /// <param name="d">The delegate to invoke</param>
	    public static void Raise(Delegate d) {
		    Raise(d, null);
	    }

	    /// <summary>
	    /// Raises an event
	    /// </summary>
	    /// <param name="d">The delegate to invoke</param>
	    /// <param name="args">An array of arguments to pass</param>
	    public static void Raise(Delegate d, params object[] args) {
		    if(d == null) {
			    return;
		    }

		    // validate arg count
		    if((args == null && d.Method.GetParameters().Length != 0) ||
			    (args != null && d.Method.GetParameters().Length != 
			    args.Length)) {
			    throw new InvalidOperationException(
				    ResourceHelper.GetString(
				    "InvalidOperationException.ParameterNumberMissmatch"));
		    }

		    // validate compatible arg types
		    if(args != null) {
			    ParameterInfo[] p = d.Method.GetParameters();
			    for(int i = 0; i < args.Length; i++) {
				    if(args[i] != null) {
					    if(!p[i].ParameterType.IsInstanceOfType(args[i])) {
						    throw new InvalidOperationException(
							    ResourceHelper.GetString(
							    "InvalidOperationException.ParameterTypeMissmatch"));
					    }
				    }
			    }
		    }

		    // get the list of delegates
		    Delegate[] a = d.GetInvocationList();
		    foreach(Delegate sink in a) {
			    try {
				    if(sink.Target is Control) {
					    if(synchronizingObject != null) {
						    synchronizingObject.Invoke(sink, args);
					    }
				    }
				    else {
					    sink.DynamicInvoke(args);
				    }
			    }
			    catch(Exception e) {
				    Log.LogError("Events", 
					    "Error calling a delegate on the invocation list", e);
			    }
		    }
	    }

	    /// <summary>
	    /// Raises an event asynchronously
	    /// </summary>
	    /// <param name="d">The delegate to invoke</param>
	    public static void RaiseAsync(Delegate d) {
		    RaiseAsync(d, null);
	    }

	    /// <summary>
	    /// Raises an event  asynchronously
	    /// </summary>
	    /// <param name="d">The delegate to invoke</param>
	    /// <param name="args">An array of arguments to pass</param>
	    public static void RaiseAsync(Delegate d, params object[] args) {

		    if(d == null) {
			    return;
		    }

		    // validate arg count
		    if((args == null && d.Method.GetParameters().Length != 0) ||
			    (args != null && d.Method.GetParameters().Length != args.Length)) {
			    throw new InvalidOperationException(
				    ResourceHelper.GetString(
				    "InvalidOperationException.ParameterNumberMissmatch"));
		    }

		    // validate compatible arg types
		    if(args != null) {
			    ParameterInfo[] p = d.Method.GetParameters();
			    for(int i = 0; i < args.Length; i++) {
				    if(args[i] != null) {
					    if(!p[i].ParameterType.IsInstanceOfType(args[i])) {
						    throw new InvalidOperationException(
							    ResourceHelper.GetString(
							    "InvalidOperationException.ParameterTypeMissmatch"));
					    }
				    }
			    }
		    }

		    // get the list of delegates
		    Delegate[] a = d.GetInvocationList();
		    foreach(Delegate sink in a) {
			    DelegateInvoker iface = new DelegateInvoker(InvokeDelegate);
			    iface.BeginInvoke(sink, args,
				    new AsyncCallback(EndInvokeCallback), null);
		    }

	    }

	    /// <summary>
	    /// Callback handler for asynchronous calls
	    /// </summary>
	    /// <param name="ar"></param>
	    private static void EndInvokeCallback(IAsyncResult ar) {
		    try {
			    System.Runtime.Remoting.Messaging.AsyncResult asynchronousResult =
				    (System.Runtime.Remoting.Messaging.AsyncResult) ar;
			    DelegateInvoker d = (DelegateInvoker) 
				    asynchronousResult.AsyncDelegate;
			    d.EndInvoke(ar);
		    }
		    catch(Exception e) {
			    Log.LogError("Events",
				    "Error from FireAsync.EndInvokeCallback", e);
		    }
	    }

	    /// <summary>
	    /// Gets or sets the synchronizing object
	    /// (Typically a Control object)
	    /// </summary>
	    public static System.ComponentModel.ISynchronizeInvoke SynchronizingObject {
		    get {
			    return synchronizingObject;
		    }
		    set {
			    if(value == null) {
				    throw new ArgumentNullException("value");
			    }
			    synchronizingObject = value;
		    }
	    }
    }
}
