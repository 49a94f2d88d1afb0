/*
 * Finds the parent process of a process. On Windows it takes a Toolhelp snapshot of all processes
 * through kernel32 and scans its entries for the process's own id to read the parent id; where
 * kernel32 cannot be loaded it reads the parent id from /proc/<pid>/stat instead. Either way the
 * id is turned into a Process with GetProcessById, and null is returned when no parent can be
 * found.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SELTARIX.Library.Extensions
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Field order and types follow the native PROCESSENTRY32 layout so the struct can be
        /// passed by ref to Process32First and Process32Next.
        /// </summary>
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("kernel32.dll")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        public static Process ParentProcess(this Process process)
        {
            var parentPid = 0;
            var pPid = process.Id;

            IntPtr h;
            // Flag 0x00000002 (TH32CS_SNAPPROCESS) asks for a snapshot of all processes; the
            // process id argument is ignored for this flag.
            try { h = CreateToolhelp32Snapshot(0x00000002, 0); }
            // Without kernel32 (Mono on Linux) the parent id is the second field after the name in /proc/<pid>/stat.
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { h = IntPtr.Zero; var stat = System.IO.File.ReadAllText("/proc/" + pPid + "/stat"); parentPid = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]); }

            // A zero handle is reached on the /proc path, or when the snapshot could not be
            // created, in which case parentPid is still 0 and null is returned.
            if (h == IntPtr.Zero)
                return parentPid > 0 ? Process.GetProcessById(parentPid) : null;

            // The native calls need dwSize set to the marshalled size of the struct before the
            // first call.
            var pe = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };

            if (!Process32First(h, ref pe))
            {
                CloseHandle(h);
                return null;
            }
            // The loop stops as soon as the matching entry gives a parent id, or when the snapshot
            // has no more entries.
            do
            {
                if (pPid == pe.th32ProcessID)
                    parentPid = (int)pe.th32ParentProcessID;
            } while (parentPid == 0 && Process32Next(h, ref pe));

            // The snapshot handle is closed before the parent is looked up, so no return path
            // after this point leaves it open.
            CloseHandle(h);

            // A parent that has already exited gives null.
            if (parentPid > 0)
                try { return Process.GetProcessById(parentPid); } catch (ArgumentException) { }

            return null;
        }
    }
}
