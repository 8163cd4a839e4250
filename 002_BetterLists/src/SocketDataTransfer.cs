using System;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace BetterLists
{
    /// <summary>
    /// The sending side runs the server and feeds it through Send and Flush. The receiver connects,
    /// sends a 32-byte transfer id, then reads fixed-size blocks, each with a 4-byte length header.
    /// </summary>
    public class SocketDataTransfer
    {
        public enum ModeType
        {
            send,
            recieve
        }

        public readonly int port;
        public readonly int buffer_size;
        public readonly ModeType Mode;

        readonly byte[] payload;
        int payload_pos;

        volatile bool payload_send_ready;
        volatile bool payload_sent;

        Task server_task;
        public bool IsDownloading => download_task != null && !download_task.IsCompleted;

        Task download_task;
        public bool IsServerRunning;

        object flush_lock = new();

        public SocketDataTransfer(int port, ModeType mode = ModeType.send, int buffer_size = 65536)
        {
            if(buffer_size < 128)
            {
                throw new Exception("Buffer should not be smaller than 128.");
            }

            this.Mode = mode;
            this.port = port;
            this.buffer_size = buffer_size;
            // Four bytes are kept back for the header, so header plus payload is exactly
            // buffer_size.
            this.payload = new byte[buffer_size-4];
        }

        /// <summary>
        /// Copies into the payload and flushes each time it fills. A partly filled payload is sent
        /// only when the caller calls Flush.
        /// </summary>
        public void Send(byte[] data)
        {
            int written = 0;
            do
            {
                var to_write = Math.Min(data.Length, data.Length - written);
                to_write = Math.Min(to_write, payload.Length - payload_pos);

                data[new Range(written, written + to_write)].CopyTo(this.payload, payload_pos);
                written += to_write;
                payload_pos += to_write;

                if (payload_pos == payload.Length)
                {
                    Flush();
                    payload_pos = 0;
                }
            }
            while (written < data.Length);
        }

        /// <summary>
        /// Hands the payload to the server loop: set ready, wait until the server marks it sent,
        /// then clear both flags. The lock allows one flush at a time; the wait ends with the
        /// server's error if it failed, and never ends if no server is sending.
        /// </summary>
        public void Flush()
        {
            lock(flush_lock)
            {
                this.payload_send_ready = true;
                while(!this.payload_sent)
                {
                    // A failed server sends nothing more; its error goes to the sender.
                    if (server_task?.IsFaulted == true) { server_task.GetAwaiter().GetResult(); }
                    Thread.Sleep(30);
                }

                Array.Clear(payload, 0, payload.Length);
                payload_pos = 0;
                this.payload_send_ready = false;
                this.payload_sent = false;
            }
        }

        //Header is 4 bytes - int.
        /// <summary>
        /// Starts a TCP server listening on the device.
        /// </summary>
        /// <param name="length"></param>
        /// <param name="transfer_id"></param>
        public async Task StartServer(long length, byte[] transfer_id)
        {
            if (IsServerRunning) 
                throw new Exception("Server is already running.");

            server_task = Task.Run(() =>
            {
                _StartServer(length, transfer_id);
            });

            await server_task;
        }

        public async Task DownloadFromServer(string address, Action<byte[]> output, byte[] transfer_id)
        {
            if(IsDownloading)
                throw new Exception("Already downloading something.");

            download_task = Task.Run(() =>
            {
                _DownloadFromServer(address, output, transfer_id);
            });

            await download_task;
        }

        private void _StartServer(long length, byte[] transfer_id)
        {
            // Listens on the address that the transfer's QR code names.
            var ip = IPAddress.Parse(GetLocalIPAddress());

            IPEndPoint local_endpoint = new IPEndPoint(ip, port);

            try
            {
                // Create a TCP/IP socket.
                using Socket listener = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);

                // Bind the socket to the local endpoint and  
                // listen for incoming connections.  
                listener.Bind(local_endpoint);
                listener.Listen(10);

                IsServerRunning = true;

                Console.WriteLine("Waiting for a connection...");

                // Program is suspended while waiting for an incoming connection.  
                using Socket handler = listener.Accept();
                byte[] buffer = new byte[buffer_size];
                // The id may arrive in several segments.
                for (int got = 0, read; got < 32; got += read)
                {
                    if ((read = handler.Receive(buffer, got, 32 - got, SocketFlags.None)) == 0)
                        throw new Exception("Connection closed before the transfer ID was received.");
                }

                // The first 32 bytes must equal the id, which matches the size CreateID produces.
                if (!buffer[Range.EndAt(32)].SequenceEqual(transfer_id))
                {
                    throw new Exception("Transfer ID does not match.");
                }
                //Payload transfer

                long completed = 0;

                while (completed < length)
                {
                    // Waits for a Flush to mark the payload ready and not yet sent.
                    while (!payload_send_ready || payload_sent)
                    {
                        Thread.Sleep(2);
                    }

                    var to_complete = (length - completed);
                    // The last block may be shorter; its header tells the receiver how many bytes
                    // are real.
                    var to_transfer = to_complete > (buffer_size - 4) ? (buffer_size - 4) : (int)to_complete;

                    // BitConverter uses machine byte order, so both ends must share it.
                    BitConverter.GetBytes(to_transfer).CopyTo(buffer, 0);
                    payload.CopyTo(buffer, 4);

                    // Always sends the full buffer_size so the receiver can read fixed blocks.
                    handler.Send(buffer);
                    completed += to_transfer;

                    this.payload_sent = true;
                }

                //Couldn't find a better way to indicate we're done (aside from - the client SHOULD know if we're done from the provided length)
                Array.Clear(buffer, 0, buffer.Length);
                // A block with a zero header ends the transfer; the receiver's loop stops when it
                // reads length 0.
                handler.Send(buffer);

                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            finally
            {
                IsServerRunning = false;
            }
        }

        public void _DownloadFromServer(string address, Action<byte[]> output, byte[] transfer_id)
        {
            // Parses the given address.
            IPAddress ipAddr = IPAddress.Parse(address);

            // Creates a network endpoint.  
            IPEndPoint ep = new IPEndPoint(ipAddr, port);

            // Create one Socket object to setup Tcp connection 
            using Socket sender = new Socket(
                ep.AddressFamily,    // Specifies the addressing scheme 
                SocketType.Stream,   // The type of socket  
                ProtocolType.Tcp     // Specifies the protocols  
            );

            sender.Connect(ep);                 // Establishes a connection to a remote host.  

            if (sender.RemoteEndPoint == null)
            {
                throw new Exception("Failed to get address's remote endpoint.");
            }

            Console.WriteLine("Socket connected to {0}", sender.RemoteEndPoint.ToString());
            
            // The id must be 32 bytes long to pass the server's comparison.
            sender.Send(transfer_id, 0, transfer_id.Length, SocketFlags.None);
           
            int length = 0;
            byte[] buffer = new byte[buffer_size];
            do
            {
                int received = 0;
                // Receive can return fewer bytes than asked for, so this loops until a whole block
                // is in.
                while (received < buffer.Length)
                {
                    int read = sender.Receive(buffer, received, buffer.Length - received, SocketFlags.None);
                    if (read == 0)
                        throw new Exception("Connection closed before the full block was received.");
                    received += read;
                }

                length = BitConverter.ToInt32(buffer, 0);
                // Rejects headers that would slice past the block.
                if (length < 0 || length > buffer.Length - 4)
                    throw new Exception("Received block length is out of range.");

                output(buffer[new Range(4, 4 + length)]);
            }
            while (length > 0);

            // Shuts down the socket and release the resources associated with the socket.
            sender.Shutdown(SocketShutdown.Both);
            sender.Close();
        }


        public static string GetLocalIPAddress()
        {
            using Socket socket = new(AddressFamily.InterNetwork, SocketType.Dgram, 0);

            // Connecting a UDP socket sends no packet; it only picks the local interface that
            // routes outward, towards ALLATEC_VAULT_LAN_ROUTE_ADDRESS where that is set.
            socket.Connect(Environment.GetEnvironmentVariable("ALLATEC_VAULT_LAN_ROUTE_ADDRESS") ?? "8.8.8.8", 65530);
            return ((IPEndPoint)socket.LocalEndPoint)!.Address.ToString();
        }

        public static byte[] CreateID()
        {
            // sizeof(int) * 8 = 32 bytes, the length the server compares.
            var data = new byte[sizeof(int)*8];
            RandomNumberGenerator.Fill(data);
            return data;
        }
    }
}
