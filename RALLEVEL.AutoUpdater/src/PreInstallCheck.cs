/*
 * Looks for running programs started from the Rallevel folders and from the Bin32 and Bin64
 * folders under Rallevel.CrysisRoot before an install. The constructor expands the folder
 * templates, Perform checks each existing folder's .exe files against running processes, and
 * InitPerform does both in one call. DidPass is true only when no process was matched; files whose
 * process module could not be read are listed apart as suspicious and don't fail the check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace RALLEVEL.AutoUpdater
{
  public sealed class PreInstallCheck
  {
    static readonly string[] _preInstallCheckFolders =
    {
      @"{Crysis}\Bin32", @"{Crysis}\Bin64", @"{Rallevel}", @"{Rallevel}\Actionmapper",
    };
    public static PreInstallCheck InitPerform()
    {
      var ret = new PreInstallCheck();
      ret.Perform();
      return ret;
    }

    public List<String> CheckFolders { get; private set; }
    public string[] RunningProcessesPath { get; private set; }
    public string[] SuspiciousProcessesPath { get; private set; }
    public bool DidPass { get; private set; }

    public PreInstallCheck()
    {
      // The separators are the platform's, so the paths compare equal to the processes' own.
      CheckFolders = new List<string>(from cf in _preInstallCheckFolders
                                      select cf.Replace("{Crysis}", Rallevel.CrysisRoot)
                                               .Replace("{Rallevel}", Rallevel.Folder)
                                               .Replace('\\', Path.DirectorySeparatorChar));
    }
    public void Perform()
    {
      var rProcPath = new List<string>();
      var sProcPath = new List<string>();
      foreach (var cf in from cf in CheckFolders
                         where Directory.Exists(cf)
                         select cf)
      {
        // Processes are looked up by executable name, then matched by full main-module path
        // ignoring case, so a same-named program started from another folder doesn't count.
        foreach (var exeFile in Directory.GetFiles(cf, "*.exe"))
        {
          var exeName = Path.GetFileNameWithoutExtension(exeFile);
          try
          {
            var processes = Process.GetProcessesByName(exeName);
            if(processes.Any(p => p.MainModule != null && string.Equals(p.MainModule.FileName, exeFile, StringComparison.OrdinalIgnoreCase)))
            {
              rProcPath.Add(exeFile);
            }
            foreach (var process in processes)
              process.Dispose();
          }
          catch (Exception ex)
          {
            // Reading MainModule can throw for processes this one may not inspect; such files go
            // to the suspicious list instead of the running list.
            Ixvizo.Log.Error("Error retrieving module information for process '{0}', exception below (process ignored).", exeName);
            Ixvizo.Log.LogException(ex);
            sProcPath.Add(exeFile);
          }
        }
      }
      RunningProcessesPath = rProcPath.ToArray();
      SuspiciousProcessesPath = sProcPath.ToArray();
      DidPass = RunningProcessesPath.Length == 0;
    }
  }
}
