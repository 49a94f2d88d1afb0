/*
 * Looks up, kills and launches operating-system processes through System.Diagnostics.Process,
 * matching them either by name prefix or by exact name.
 */
using System.Diagnostics;

namespace SELTARIX.Library
{
    public static class ProcessHelper
    {
        public static Process FindProcess(string name)
        {
            foreach (Process process in Process.GetProcesses())
            {
                // Case-sensitive prefix test; the first matching process returned by GetProcesses
                // wins.
                if (process.ProcessName.StartsWith(name))
                {
                    return process;
                }
            }

            return null;
        }

        public static bool FindAndKillProcess(string name)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.StartsWith(name))
                {
                    // Only the first prefix match is killed. A failing Kill is swallowed, and true
                    // is still returned because a process was found.
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {

                    }

                    return true;
                }
            }

            return false;
        }

        public static bool FindAndKillProcessAbsolute(string name)
        {
            bool found = false;

            foreach (Process process in Process.GetProcesses())
            {
                // Matches the exact name case-insensitively and kills every match. The result
                // reports that a process was found, not that killing it succeeded.
                if (process.ProcessName.ToLower() == name.ToLower())
                {
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {

                    }

                    found = true;
                }
            }

            return found;
        }

        public static bool StartProcess(string filename)
        {
            Process p = new Process();
            p.StartInfo.FileName = filename;
            return p.Start();
        }
    }
}
