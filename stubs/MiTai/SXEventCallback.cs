// Stand-in for the event callback type of the native MiTAI phone-system library (see Module1.cs):
// the library calls it on its own thread with the handle of the PBX connection the event belongs to.

public unsafe delegate void SXEventCallback(uint* hPbx, SXEvent ev);
