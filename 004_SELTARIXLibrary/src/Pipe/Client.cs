using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;

namespace SELTARIX.Library.Pipe
{
    /// <summary>
    /// Connects to an existing named pipe and exchanges ASCII text. Incoming data is raised from a
    /// background thread.
    /// </summary>
    public class Client
    {
        // Import the methods from kernel32.dll
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateFile(
            string pipeName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplate);

        /// <summary>
        /// GENERIC_WRITE and FILE_FLAG_OVERLAPPED share a value but go to different CreateFile
        /// parameters.
        /// </summary>
        public const uint GENERIC_READ = 2147483648u;

        public const uint GENERIC_WRITE = 1073741824u;

        public const uint OPEN_EXISTING = 3u;

        public const uint FILE_FLAG_OVERLAPPED = 1073741824u;

        /// <summary>
        /// At most this many bytes arrive per MessageReceived call. Longer data comes in several
        /// calls.
        /// </summary>
        public const int BUFFER_SIZE = 4096;

        private string pipeName;                // The name of the pipe to connect to

        private FileStream stream;              // The stream object for reading and writing

        private SafeFileHandle handle;          // The handle to the pipe

        private Thread readThread;              // The thread that will read any incoming messages

        private volatile bool connected;        // Whether the client is connected

        // Delegate declaration for the MessageReceived callback method
        public delegate void MessageReceivedHandler(string message);

        // The event to subscribe to.  Gets fired when a message is received.
        public event MessageReceivedHandler MessageReceived;     

        // Get whether we're conected
        public bool Connected 
        {
            get { return connected; }
        }

        public string PipeName
        {
            get { return pipeName; }
            set { pipeName = value; }
        }

        // Attempts to connect to the pipe.
        public bool Connect()
        {
            // Connect to the pipe or wait until the pipe is available.
            handle = CreateFile(pipeName, GENERIC_READ | GENERIC_WRITE,
                0, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, IntPtr.Zero);

            // With OPEN_EXISTING this fails at once when the pipe is absent or busy. Connect then
            // returns false and starts no thread.
            if (handle.IsInvalid)
            {
                return false;
            }
          
            connected = true;                                   // Indicate that we are connected

            stream = null;                                      // Drop any stream left from an earlier connection

            // The stream is created on the read thread. Connect polls until it exists, so
            // SendMessage can be used right after Connect returns.
            readThread = new Thread(Read);                      // Create a new thread for reading incoming messages
            readThread.Start();                                 // Start the thread

            while (stream == null && connected) Thread.Sleep(10);   // Wait until the read thread has finished setting up the stream object
      
            return connected;
        }

        // Closes the pipe.
        public void Disconnect()
        {
            // Before Connect has built the stream this does nothing. Closing the stream ends the
            // blocked Read, and the read thread then leaves its loop.
            if (stream == null)
            {
                return;
            }
            
            stream.Close();

            handle.Close();
            
            return;
        }
       
        // Reads incoming data from the connected server.
        public void Read()
        {
            // This connection's own handle and stream: a later Connect replaces the fields.
            SafeFileHandle handle = this.handle;
            FileStream stream;

            // isAsync is true because the handle was opened with FILE_FLAG_OVERLAPPED. FileStream
            // requires the two to agree.
            try
            {
                stream = new FileStream(handle, FileAccess.ReadWrite, BUFFER_SIZE, true);   // Create our stream object
            }
            catch
            {
                connected = false;
                handle.Close();
                return;
            }
            this.stream = stream;

            byte[] readBuffer = new byte[BUFFER_SIZE];                                      // Create our read buffer
            // Bytes above 127 decode as '?'.
            ASCIIEncoding encoder = new ASCIIEncoding();                                    // Create an ASCII encoder

            while (true)
            {
                int bytesRead = 0;                                                          // Set our bytes read to 0

                try
                {
                    // One read returns what is available, up to BUFFER_SIZE. A single event may
                    // hold part of a message or several messages.
                    bytesRead = stream.Read(readBuffer, 0, BUFFER_SIZE);                    // Read a message from a server
                }
                catch   // Catch an error
                {
                    break;                                                                  // Kill out of the loop and stop this thread
                }

                if (bytesRead == 0)                                                         // Check if the stream was closed
                {
                    break;                                                                  // Kill out of the loop and stop this thread
                }

                // Handlers run on the read thread, not on the thread that called Connect.
                if (MessageReceived != null) MessageReceived.Invoke(encoder.GetString(readBuffer, 0, bytesRead));   // Fire our method and pass it the message written to the server.
            }                           

            if (this.stream == stream) connected = false;                                   // No longer connected, unless Connect was called again

            stream.Close();                                                                 // Close our stream object

            handle.Close();                                                                 // Close our handle
        }

        // Writes data to the server.
        public void SendMessage(string message)
        {
            // Needs a successful Connect, because stream is null before it. Characters outside
            // ASCII are sent as '?'.
            byte[] writeBuffer = new ASCIIEncoding().GetBytes(message);                     // Create a new write buffer with our message

            stream.Write(writeBuffer, 0, writeBuffer.Length);                               // Write the buffer's contents to the server

            stream.Flush();                                                                 // Send the message
        }

        public Client()
        {
        }
    }
}
