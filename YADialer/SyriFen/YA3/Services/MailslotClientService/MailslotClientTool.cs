/*
 * Builds text commands for a local dial handler and delivers them through a mailslot named after
 * the current Windows user, after checking a registry install path.
 */
using System;
using System.Security.Principal;
using System.Collections.Generic;

using Microsoft.Win32;

using SyriFen.Library;

namespace SyriFen.YA3.Services.MailslotClientService {
  public static class MailslotClientTool {
    /// <summary>
    /// Entries are indexed by the Command value, so their order must match the enum: Dial at 0,
    /// Hangup at 1.
    /// </summary>
    private static readonly List<string> dialCmd;
    static MailslotClientTool() {
      dialCmd = new List<string>();
      dialCmd.Add("Command: dial\r\n");
      dialCmd.Add("Command: hangup\r\n");
    }
    private static readonly string tokenCmd = "Token: ";
    private static readonly string endCmd = "\r\n";

    public enum Command { Dial, Hangup }

    private static string MailslotName {
      get {
        string loginname = WindowsIdentity.GetCurrent().Name;
        loginname = loginname.Substring(loginname.LastIndexOf(@"\")+1);
        return @"SyriFen\\ThirdPartyDialHandler\\"+loginname+@"\\Local";
      }
    }

    private static string BuildCommand(Command command, string token) {
      // Removing CR and LF keeps the token from adding extra lines. For example, Dial with "555
      // 1234" yields "Command: dial\r\nToken: 555 1234\r\n", while a null or empty token sends
      // only the command line.
      if (token!=null) token = token.Replace("\r", string.Empty).Replace("\n", string.Empty);
      return (token==null || token==string.Empty) ? dialCmd[(int)command] : (dialCmd[(int)command]+tokenCmd+token+endCmd);
    }

    public static bool IsYAInstalled() {
      try {
        // A missing key makes ckey null, and the exception that follows is caught, so the method
        // returns false.
        RegistryKey ckey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SyriFen Software");
        string instpath = ckey.GetValue("Path") as string;
        if (instpath!=null && instpath.EndsWith(@"Your Assistant 5.0")) return true;
      } catch (System.Exception) {
      }
      return false;
    }

    public static bool SendCommand(Command command, string phonename) {
      try {
        MailslotStreamClient ms = new MailslotStreamClient(MailslotName);
        if (ms.IsCreated) {
          ms.Send(BuildCommand(command, phonename));
          ms.Close();
          return true;
        }
      } catch(System.Exception) {
      }
      return false;
    }
  }
}
