/*
 * Declares remote diagnostics reads returning a Hashtable of all entries, of entries matching a
 * regular expression, or of chosen keys, plus a single value and a raw log-file byte read.
 */
using System.Collections;

namespace SyriFen.YA3 {
  public interface IRemoteDiagnosticsService {
    Hashtable GetAllDiagnostics();
    Hashtable GetDiagnosticsFromFilter( string regExp );
    Hashtable GetDiagnosticsFromSelection( string[] keys );
    object GetSingleDiagnostic( string key );
  }

  public interface IRemoteLogReaderService {
    byte[] ReadLogFile();
  }
}
