namespace SyriFen.Telephony
{
using System;


using SyriFen.Library;
using SyriFen.Telephony.MiTai;


/// <summary>
/// The numeric values are explicit: Offline is 0 and Online is 1.
/// </summary>
internal enum OnlineState
{
	Offline = 0,
	Online = 1,
}


/// <summary>
/// These delegates return an int result code instead of void. The one-argument Action shadows
/// System.Action&lt;T&gt; within this namespace.
/// </summary>
public delegate int ThreeArgAction<T,U,V>(T t, ref U u, ref V v);
public delegate int TwoArgRefAction<T,U>(T t, ref U u);
public delegate int TwoArgAction<T,U>(T t, U u);
public delegate int Action<T>(T t);

/// <summary>
/// Event handler for connectivity change events
/// </summary>
/// <param name="sender">The event sender</param>
/// <param name="state">The state of connectivity (connected, disconnected, or changed)</param>
/// <param name="adapters">The new state of the network adapters</param>
public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityState state, System.Collections.ArrayList adapters);

public enum ConnectivityState
{
    /// <summary>
    /// Connected, Disconnected and Changed match the state values named in
    /// ConnectivityChangedEventHandler.
    /// </summary>
    Connected,
    Disconnected,
    Changed
}


public delegate void MiTaiProxyEventHandler(object sender, MiTaiProxyEventArgs e);
}
