/*
 * Collects recipients and file paths; SendMailPopup then marshals them into Simple MAPI structures
 * in unmanaged memory, calls MAPISendMail with flags that let the mail program log on and show the
 * message, and frees that memory afterwards. Where MAPI32.DLL or its entry point cannot be loaded,
 * it starts xdg-open with a mailto: link instead. Each call builds its structures anew from the
 * lists, and the lists are never cleared, so repeated calls go to the same recipients.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace SELTARIX.Library.MAPI
{
    /// <summary>
    /// Opens a new mail in the user's mail program (Simple MAPI, MAPISendMail) with recipients,
    /// subject, text and attached files, for the user to check and send.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// The logon UI and dialog flags let the user sign in and edit the mail before sending;
        /// MAPI_TO marks a direct recipient.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;

        private List<string> recipients = new List<string>();
        private List<string> attachments = new List<string>();

        /// <summary>
        /// A MapiMessage class passed by value is marshaled as a pointer to its fields.
        /// </summary>
        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr sess, IntPtr hwnd, MapiMessage message, int flg, int rsv);

        /// <summary>
        /// The field order and types must stay as they are, because native code reads this layout;
        /// strings go out as ANSI char pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position = -1;
            public string path;
            public string name;
            public IntPtr type;
        }

        public void AddRecipientTo(string email)
        {
            recipients.Add(email);
        }

        public void AddAttachment(string fileName)
        {
            attachments.Add(fileName);
        }

        /// <summary>
        /// Shows the mail in the mail program's window; returns MAPI's result (0 when it went
        /// through).
        /// </summary>
        public int SendMailPopup(string subject, string body)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // The email goes into name while address stays null; recipCount is filled through out.
            message.recips = toArray(recipients.Select(r => new MapiRecipDesc { recipClass = MAPI_TO, name = r }).ToList(), out message.recipCount);
            message.files = toArray(attachments.Select(a => new MapiFileDesc { path = a, name = System.IO.Path.GetFileName(a) }).ToList(), out message.fileCount);
            try
            {
                // With no session, MAPI logs on by itself where needed; with no window handle, the
                // dialog has no owner.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            // Without mapi32 (Mono on Linux) a mailto: link goes to the desktop's mail program
            // (xdg-open); it carries no attachments.
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Recipients go in unescaped and joined by commas. A null subject or body becomes
                // empty, and subject "a b" becomes "a%20b". The process is not awaited, so 0 says
                // only that it started.
                Process.Start("xdg-open", "mailto:" + string.Join(",", recipients) + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? ""));
                return 0;
            }
            finally
            {
                // Runs after success, after the fallback and after any other exception.
                free<MapiRecipDesc>(message.recips, message.recipCount);
                free<MapiFileDesc>(message.files, message.fileCount);
            }
        }

        private static IntPtr toArray<T>(List<T> items, out int count)
        {
            count = items.Count;
            // An empty list gives a null pointer with count 0, which free skips.
            if (count == 0) return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(size * count);
            for (int i = 0; i < count; i++)
                Marshal.StructureToPtr(items[i], ptr + i * size, false);
            return ptr;
        }

        private static void free<T>(IntPtr ptr, int count)
        {
            if (ptr == IntPtr.Zero) return;
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(ptr + i * size, typeof(T));
            Marshal.FreeHGlobal(ptr);
        }
    }
}
