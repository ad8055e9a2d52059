    /*
     * Asynchronous TCP client that raises events for connection changes and received text. Connect
     * replaces the socket and starts a connect; its callback records whether it succeeded, starts
     * a read loop and raises OnConnectionChanged. Each completed read decodes the bytes with
     * Encoding, raises OnDataReceived and re-arms the next read, while a zero-byte read or an
     * exception marks the client disconnected. Writes are started and finished in the background
     * without reporting errors. All callbacks run on threads other than the caller's, so handlers
     * must not assume the calling thread.
     */
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using UnityEngine;


    namespace GalsaNia.BW.Game.Core.Network
    {
        public class NetworkClient
        {
        #region Events
            public event EventHandler OnConnectionChanged
            {
                add { OnConnectionChangedInvoker += value; }
                remove { OnConnectionChangedInvoker -= value; }
            }
            private EventHandler OnConnectionChangedInvoker;

            internal event EventHandler<DataEventArgs> OnDataReceived
            {
                add { OnDataReceivedInvoker += value; }
                remove { OnDataReceivedInvoker -= value; }
            }

            private EventHandler<DataEventArgs> OnDataReceivedInvoker;
        #endregion

            private TcpClient tcpClient;
            
            /// <summary>
            /// Used both to decode received bytes and to encode written strings, so both ends must
            /// agree on it.
            /// </summary>
            private Encoding _encoding;
            public Encoding Encoding
            {
                get { return _encoding; }
                set { _encoding = value; }
            }

            /// <summary>
            /// Last observed connection state; it is updated by the callbacks and Close, not read
            /// live from the socket.
            /// </summary>
            private bool _connected;
            public bool Connected
            {
                get { return _connected; }
                private set { _connected = value; }
            }

            public NetworkClient()
            {
                Encoding = Encoding.Default;
                Connected = false;

                tcpClient = new TcpClient(AddressFamily.InterNetwork);
            }

            public void Connect(IPAddress ip, int port)
            {
                // A closed TcpClient can't reconnect, so a new one is always created; the old one
                // is closed first if it was connected.
                if (Connected)
                {
                    tcpClient.Close();
                }

                tcpClient = new TcpClient(AddressFamily.InterNetwork);
                
		// 10 * 1024 * 1024 is 10,485,760 bytes, and the read buffer is allocated at this size once
		// connected.
		tcpClient.ReceiveBufferSize = 10 * 1024 * 1024;
                
                tcpClient.BeginConnect(ip, port, new AsyncCallback(ConnectCallback), tcpClient);
            }

            private void ConnectCallback(IAsyncResult result)
            {
                try
                {
                    this.Connected = tcpClient.Connected;

                    if (Connected)
                    {
                        NetworkStream stream = tcpClient.GetStream();
                        byte[] buffer = new byte[tcpClient.ReceiveBufferSize];

                        //begin receiving data
                        stream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReadCallback), buffer);
                    }
                    else
                    {
                        tcpClient.Close();
                    }

                    // Raised on failure as well as on success, so subscribers check Connected to
                    // tell them apart.
                    FireConnectionChanged();
                }
                catch (Exception e)
                {
                }
            }

            private void FireDataReceived(string data)
            {
                if (OnDataReceivedInvoker != null)
                    OnDataReceivedInvoker(this, new DataEventArgs { Data = data });
            }

            private void FireConnectionChanged()
            {
                if(OnConnectionChangedInvoker != null)
                    OnConnectionChangedInvoker(this, EventArgs.Empty);
            }

            private void ReadCallback(IAsyncResult result)
            {
                try
                {
                    NetworkStream stream;

                    // Picks up a drop the socket noticed before this callback ran and reports it
                    // once.
                    if (tcpClient.Connected != Connected)
                    {
                        this.Connected = tcpClient.Connected;
                        FireConnectionChanged();
                    }

                    if (Connected)
                    {
                        stream = tcpClient.GetStream();

		            //read buffered data
                        int read = stream.EndRead(result);

                        // Zero bytes means the remote end closed the stream; returning without a
                        // new BeginRead ends the loop.
                        if (read == 0)
                        {
                            //lost connection
                            Connected = false;
                            FireConnectionChanged();
                            return;
                        }

                        //get the buffer we handed over to the stream earlier
                        byte[] buffer = result.AsyncState as byte[];

                        //store the data we read as a string
                        string data = Encoding.GetString(buffer, 0, read);

                        
                        // Each event carries only what this read returned: one message can span
                        // several events, and a multibyte character can be split between two.
                        FireDataReceived(data);

                        //and again for more data
                        stream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(ReadCallback), buffer);
                    }
                }
                catch (Exception e)
                {
                    // A read that fails, as on a reset by the remote end, loses the connection too.
                    if (Connected)
                    {
                        Connected = false;
                        FireConnectionChanged();
                    }
                }
            }

            /// <summary>
            /// Close clears the flag without raising OnConnectionChanged.
            /// </summary>
            public void Close()
            {
                Connected = false;
                tcpClient.Close();
            }

            public void Write(string data)
            {
                byte[] bytes = Encoding.GetBytes(data);
                Write(bytes);
            }

            public void Write(byte[] bytes)
            {
                NetworkStream stream = tcpClient.GetStream();
                // The client is passed as state so the callback finishes the write on the socket
                // it started on, even if Connect has since replaced the field.
                stream.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(WriteCallback), tcpClient);
            }

            private void WriteCallback(IAsyncResult result)
            {
                TcpClient tcpClient = result.AsyncState as TcpClient;

                try
                {
                    NetworkStream stream = tcpClient.GetStream();

                    stream.EndWrite(result);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    // A write on a dropped or closed connection fails here; the pending read
                    // reports a drop.
                }
            }
        }

    }
