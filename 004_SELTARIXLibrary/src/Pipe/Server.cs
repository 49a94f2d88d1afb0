using System;
using System.Collections.Generic;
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
    /// Creates one pipe instance per client and reads each client on its own thread. Text is ASCII
    /// both ways.
    /// </summary>
    public class Server
    {
        // Import the methods from kernel32.dll

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateNamedPipe(
            String pipeName,
            uint dwOpenMode,
            uint dwPipeMode,
            uint nMaxInstances,
            uint nOutBufferSize,
            uint nInBufferSize,
            uint nDefaultTimeOut,
            IntPtr lpSecurityAttributes);

        /// <summary>
        /// With a null overlapped pointer the listening thread blocks here until a client connects.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(
            SafeFileHandle hNamedPipe,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int DisconnectNamedPipe(
            SafeFileHandle hNamedPipe);

        // 'Constants' from the Win32 API
        
        public const uint DUPLEX = 3u;

        /// <summary>
        /// Must match the isAsync flag given to FileStream in Read.
        /// </summary>
        public const uint FILE_FLAG_OVERLAPPED = 0x40000000u;

        // Returned by ConnectNamedPipe when a client connected before the call was made.
        public const int ERROR_PIPE_CONNECTED = 535;

        /// <summary>
        /// Used both as the pipe's in and out buffer size and as the read chunk size.
        /// </summary>
        public const int BUFFER_SIZE = 4096;

        // Class to store data about a client
        public class Client
        {
            /// <summary>
            /// Each client owns its own pipe instance. The handle and stream are closed by its read
            /// thread or by disconnect.
            /// </summary>
            public SafeFileHandle handle;
            public FileStream stream;

            // Sends data to the client.
            public void SendMessage(string message)
            {
                byte[] writeBuffer = new ASCIIEncoding().GetBytes(message);                     // Create a new write buffer with our message

                this.stream.Write(writeBuffer, 0, writeBuffer.Length);                      // Write the buffer's contents to the client

                this.stream.Flush();                                                        // Send the message
            }

            /// <summary>
            /// Needs the stream built by Read, because it is null until that thread has run.
            /// </summary>
            public void disconnect()
            {
                this.stream.Close();                                                           // Close our stream object

                this.handle.Close();                                                           // Close our handle
            }
        }

        // Delegate declaration for the MessageReceived event
        public delegate void MessageReceivedHandler(Client client, string message);

        /// <summary>
        /// Holds only the most recently created instance. Every loop pass overwrites it.
        /// </summary>
        protected SafeFileHandle clientHandle;    // Handle for our read pipe
        private string pipeName;            // The name of the pipe to connect to

        private Thread listenThread;        // Thread for listening for clients
        private volatile bool running;      // Whether the server is currently running
        private List<Client> clients;       // List of connected clients
     
        // The event for other classes to subscribe to.  Fires whenever a message is received.
        public event MessageReceivedHandler MessageReceived;      

        // Public accessor for the pipe name
        public string PipeName
        {
            get
            {
                return pipeName;
            }

            set
            {
                pipeName = value;
            }
        }

        // Returns whether the server is running
        public bool Running
        {
            get
            {
                return running;
            }
        }

        public Server()
        {
            clients = new List<Client>();       // Create our list of clients
        }

        // Starts the server.
        public void Start()
        {
            // running is set after the thread starts, so Running can read false for a moment.
            listenThread = new Thread(ListenForClients);            // Create our thread to listen for new clients
            listenThread.Start();                                   // Start the thread
   
            running = true;                                         // Indicate that we are running
        }

        // Stops the server.
        public void Stop()
        {
            running = false;                                        // Indicate that we are no longer running

            // Closing each stream makes that client's blocked read fail, ending its read thread.
            lock (clients)
            {
                foreach (Client c in clients)                       // For all connected clients
                {
                    c.disconnect();                                 // Disconnect the client
                }
            }

            // Only the instance in clientHandle is disconnected and closed, that is, the one created last.
            DisconnectNamedPipe(this.clientHandle);                 // Disconnect the pipe
            this.clientHandle.Close();                              // Close the pending instance
        }      

        // Loop to listen for clients, connect to them, and create threads for listening to them.
        private void ListenForClients()
        {
            // Byte-mode pipe, 255 (unlimited) instances, default timeout. The loop ends only when
            // creating or connecting an instance fails.
            while (true)
            {
                // Create handles for the pipes
                this.clientHandle = CreateNamedPipe(pipeName, DUPLEX | FILE_FLAG_OVERLAPPED, 0, 255, BUFFER_SIZE, BUFFER_SIZE, 0, IntPtr.Zero);

                // A failure here ends listening for good, with no retry.
                if (this.clientHandle.IsInvalid)
                {
                    return;
                }

                if (ConnectNamedPipe(this.clientHandle, IntPtr.Zero) == 0 && Marshal.GetLastWin32Error() != ERROR_PIPE_CONNECTED)
                {
                    return;
                }

                // Each connection keeps its own instance, so the next pass can create a fresh one
                // for another client.
                Client c = new Client();        // Create a new client object
                c.handle = this.clientHandle;   // Store the client's read handle
      
                // The lock is needed because read threads remove clients from this list
                // concurrently.
                lock(clients) 
                {
                    clients.Add(c);             // Add our client to our list
                }

                // c.stream stays null until this thread builds it in Read.
                Thread readThread = new Thread(Read);       // Create a read thread for the client
                readThread.Start(c);                        // Start the read thread, passing it the client
            }
        }      
        
        // Loop to read data from a connected client.
        private void Read(object clientObj)
        {
            Client c = (Client)clientObj;                                                 // Cast the client parameter to the proper type
            // isAsync matches the FILE_FLAG_OVERLAPPED used when the instance was created.
            c.stream = new FileStream(c.handle, FileAccess.ReadWrite, BUFFER_SIZE, true);   // Create our stream object

            byte[] readBuffer = new byte[BUFFER_SIZE];                                      // Create our read buffer
            ASCIIEncoding encoder = new ASCIIEncoding();                                    // Create an ASCII encoder

            while (true)
            {
                int bytesRead = 0;                                                          // Set our bytes read to 0

                try
                {
                    bytesRead = c.stream.Read(readBuffer, 0, BUFFER_SIZE);						// Read a message from a client
                }
                catch
                {
                    break;                                                                  // Kill out of the loop and stop this thread
                }

                if (bytesRead == 0)                                                         // Check if the stream was closed
                {
                    break;                                                                  // Kill out of the loop and stop this thread
                }

                // Handlers run on the client's read thread, so several clients can raise events
                // concurrently.
                if (MessageReceived != null) MessageReceived.Invoke(c, encoder.GetString(readBuffer, 0, bytesRead));   // Fire our method and pass it the message written to the client.
            }


            c.stream.Close();                                                           // Close our stream object
            c.handle.Close();                                                           // Close our handle
           
            // Removal uses the same lock as SendMessage, so a broadcast never sees the list change
            // mid-loop.
            lock (clients)
            {
                clients.Remove(c);                                                      // Remove our client from our list
            }
        }
        
        // Send a message to all connected clients.
        public void SendMessage(string message)
        {
            // The lock is held across all writes, so one slow client delays the rest and blocks
            // list changes.
            lock (clients)                                                              // Lock the client list for thread safety
            {
                // Encoded once and reused for every client. Non-ASCII characters become '?'.
                byte[] writeBuffer = new ASCIIEncoding().GetBytes(message);             // Create a new write buffer with our message

                foreach (Client c in clients)                                           // For all connected clients
                {
					if (c.stream == null) continue;                                     // Stream not built yet

					try
					{
						c.stream.Write(writeBuffer, 0, writeBuffer.Length);             // Write the buffer's contents to the client

						c.stream.Flush();                                               // Send the message
					}
					catch (IOException) { }
					catch (ObjectDisposedException) { }
				}
            }
        }       
    }

}
