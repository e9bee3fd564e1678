using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Text;


namespace Client.Networking
{
	public delegate void ConnectedHandler(object sender, SocketEventArgs e);
	public delegate void DisconnectedHandler(object sender, SocketEventArgs e);
	public delegate void SendHandler(object sender,SocketEventArgs e);
	public delegate void ReceiveHandler(object sender, SocketEventArgs e);
	public delegate void ConnectCloseHandler(object sender, SocketEventArgs e);
	public delegate void SocketErrorHandler(object sender, SocketEventArgs e);
	public delegate void ProgressHandler(object sender, SocketEventArgs e);
			public delegate void FileReceivedHandler(object sender, SocketEventArgs e);
			public delegate void FileReceiveHandler(object sender, SocketEventArgs e);
  /// <summary>
  /// One instance is reused for every event, so Message, Port and ConnectionType keep the values
  /// from the last event that set them.
  /// </summary>
  public class SocketEventArgs:EventArgs
	{
		//Field
		private string message;
        private int ctype;
        private int port;
		
		// Constructor
		public SocketEventArgs(string msg)
		{
			message=msg;
		}

		// Properties
		public string Message
		{
			get
			{
				return message;
			}
			set
			{ 
				message = value;
			}
		}
        public int ConnectionType
        {
            get
            {
                return ctype;
            }
            set
            {
                ctype = value;
            }

        }
         public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }

        }

	}

	/// <summary>
	/// TCP client for text commands ending in "\r". Replies are gathered in receiveBuffer. A header
	/// reply switches it into file mode, where raw bytes go straight to disk.
	/// </summary>
	class SocketClient
	{
		//Events fired
		public event ConnectedHandler Connected;
		public event DisconnectedHandler OnDisconnected;
		public event SendHandler OnSend;
		public event ReceiveHandler OnReceive;
		public event ConnectCloseHandler OnConnectClose;
		public event SocketErrorHandler OnSocketError;
        public event FileReceivedHandler OnFileReceived;
        public event FileReceiveHandler OnFileReceive;

		//Socket to connect on
		public Socket socket;
        /// <summary>
        /// Shared by every raised event, so handlers should copy the values they need before
        /// returning.
        /// </summary>
        private SocketEventArgs oe = new SocketEventArgs("");
        /// <summary>
        /// Accumulates decoded text between reads. It is cleared only when a file header is
        /// recognized, so ordinary replies build up until a consumer reads them.
        /// </summary>
        public StringBuilder receiveBuffer = new StringBuilder();
        private string fName;

        /// <summary>
        /// When true, incoming bytes are written to MyFile instead of being decoded as text.
        /// </summary>
        private bool fileTransfer;
        private FileStream MyFile;
        private int fileLen;
        private int cchol;
        /// <summary>
        /// Next progress percentage at which an update is raised. It is bumped by 5 each time, so
        /// updates come about every 5%.
        /// </summary>
        private int pr;

		// Client Constructor, when we'll need to create a socket in order to connect
		// to the server.  These parameters will be used by the socket constructor.
		public SocketClient(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
		{
            socket = new Socket(addressFamily, socketType, protocolType);

			AddressF = addressFamily;
			SockType = socketType;
			profType = protocolType;
            fileTransfer = false;
			
		}

		// Properties
        public int Port
        {
            get
            {
                return port;

            }
            set
            {
                port = value;

            }
        }
		//connection type
		public int ConnectType
		{
			get
			{
				return cType;
			}
			set
			{
				cType=value;
			}

		}

		private string ip;
		public string IP
		{
			get
			{
				return ip;				
			}
			set
			{
			ip = value;
			}
		}


		// Connect to a remote device asynchronously.  The result is reported through the
		// connected, disconnected or socket error events.
		public void ConnectAsync(System.Net.EndPoint serverEP)
		{
			// Save end point of remote device.			
			RemoteEP = serverEP;
			IP = GetLocalIP();
			
			//AsyncState object can be used to store our socket info, we may need it later.
			AsyncCallback callback = new AsyncCallback(connectCallback);
			// The socket is passed as state so the callback can call EndConnect on it.
			socket.BeginConnect(serverEP, callback, socket);
		}

		  private void connectCallback(IAsyncResult ar)
		{

			try
			{    
				// State object is the socket, so cast it and see if we are connected.  
				// Be sure to EndConnect.
				Socket handler = (Socket)ar.AsyncState;
				// EndConnect rethrows any connection failure, which sends it to the catch block.
				handler.EndConnect(ar);

				if (handler.Connected)
				{
					// Connected, so raise connect event.						
                    oe.Port = Port;
                    oe.ConnectionType = ConnectType;
                  if (Connected != null)       
						{Connected(this, oe);}
				}
				
				else
				{
					// Not connected, so raise disconnected event to tell user we couldn't connect.				
					if (OnDisconnected != null)  
						{OnDisconnected(this, oe);}
					
				}
			}
			catch(Exception ex)
			{		
				SendError("Connect : " + ex.Message);
				Close2();				
			}

		}

        public void Connect(System.Net.EndPoint serverEP)
        {
            try
            {
                RemoteEP = serverEP;
                // Records the local address at connect time. Send later compares against it to
                // detect that the wireless address has changed.
                IP = GetLocalIP();

                //allow user to recognize connection with ID, given at conect object
                oe.Port = Port;
                oe.ConnectionType = ConnectType;

                //Connect
                socket.Connect(serverEP);     
                
                if (socket.Connected)
                {                
                    // Connected, so raise connect event.						
                    if (Connected != null)
                    {
                        Connected(this, oe);
                    }
                }

                else
                {
                    // Not connected, so raise disconnected event to tell user we couldn't connect.				
                    if (OnDisconnected != null)
                    {
                        OnDisconnected(this, oe);
                    }

                }
            }
            catch (Exception ex)
            {
                SendError("Connect : " + ex.Message + " " + RemoteEP.ToString());
                Close2();
            }
        }

		// Send a string using ASCII encoding, and include callback.  This
		// asynchronous functionality will use a different thread to send the desired
		// message, and fire a callback event when the send is completed.
		public bool Send(string cmd)
		{		

            // Every command is terminated with a carriage return.
            cmd = cmd + "\r";
			try
			{
                System.Net.IPHostEntry hostInfo = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());

                // If the first local address no longer matches the one seen at connect, the user
                // is warned, the send is skipped and false is returned.
                if (hostInfo.AddressList.Length > 0 && hostInfo.AddressList[0].ToString() != IP)
                {
                    System.Windows.Forms.MessageBox.Show("The wireless connection is returning an invalid address (" + hostInfo.AddressList[0].ToString() +
                         "), reconnect your wireless Pocket PC and try again.");
                    return false;

                }
                hostInfo = null;



				byte[] byteData = Encoding.ASCII.GetBytes(cmd);
				socket.BeginSend(byteData, 0, byteData.Length, 0,new AsyncCallback(sendCallback) , socket);
               
			}
			catch(Exception ex)
			{
				SendError("Send : " + ex.Message);
				Close2();
			}
            // True means the send was started, not delivered. Failures in the catch block also end
            // here and return true.
            return true;
		}

		private void sendCallback(IAsyncResult ar)
		{
			try
			{
				// State object is the socket, so cast it back and call EndSend.
				Socket handler = (Socket) ar.AsyncState;
				handler.EndSend(ar);

				// Raise event so user knows the message was sent.
				if (OnSend != null)
					{OnSend(this, oe);}
                 
			}
			catch(ObjectDisposedException ex)
			{
				// A file's bytes can all come, and Close2 close the socket, before its "sendfile" is
				// done; the object's name alone is what RemoteForm.OnSocketError passes over.
				SendError("Send : " + ex.ObjectName);
				Close2();
			}
			catch(Exception ex)
			{
				SendError("Send : " + ex.Message);
				Close2();
			}
		}

        public void StartReceive()
        {
            try
            {
                ReceiveState SockConn = new ReceiveState();

                oe.Port = Port;
                SockConn.socket = socket;

                // Each read fills up to 4096 bytes. receiveCallback queues the next read, so only
                // one read is outstanding at a time.
                socket.BeginReceive(SockConn.buffer, 0, ReceiveState.BufferSize, 0, new AsyncCallback(receiveCallback), SockConn);
            }
            catch (Exception ex)
            {
                SendError("Receive : " + ex.Message);
                Close2();
            }

        }

		// Receive callback.  Thie callback fires when the socket has received data.  EndReceive
		// must be done on the callback socket, passed into the callback by AsyncState
		private void receiveCallback(IAsyncResult ar)
		{
			try
			{
				// Get the receive state object.
				ReceiveState SockRes = (ReceiveState) ar.AsyncState;							

				Socket client = SockRes.socket;
			  	
				// Call EndReceive to get the byte count.				
				int bytesRead = client.EndReceive(ar);
               
				if (bytesRead > 0)
                   {
                        // In file mode, bytes bypass text decoding so binary content is not
                        // corrupted.
                        if (fileTransfer)
                        {
                            WriteFileData(SockRes.buffer, bytesRead);
                        }
                        else
                        {
                            // recieved file headerCMD, request header, Set filetransfer to true.
                            receiveBuffer.Append(Encoding.UTF8.GetString(SockRes.buffer, 0, bytesRead));

                            // OnReceive is raised only when the buffered text has ended in "\r"
                            // and is not a file header.
                            if (!HandleReceiveCommand())
                            {
                                // Raise receive data event so caller can read the received data. 
                                if (OnReceive != null)
                                { OnReceive(this, oe); }   
                            }

                        }
						// Continue receiving.
                        client.BeginReceive(SockRes.buffer, 0, ReceiveState.BufferSize, 0, new AsyncCallback(receiveCallback), SockRes);
				                                                	                                            
				}				
				else 
				{
					// Close socket, received all data
					Close2();
				}
			}
            catch (ObjectDisposedException)
            {              
            }
            catch (SocketException soe) when (soe.SocketErrorCode == SocketError.Interrupted)
            {
                // Under Mono a receive still pending when Close2 closes the socket ends this way.
            }
            catch (System.NullReferenceException)
            {
                Close2();    
            }
            catch (SocketException soe)
            {           
               
                Close2();
                // 10054 is the Windows error code for a connection reset by the peer.
                if (soe.ErrorCode == 10054)
                {
                    SendError("The Server connection failed, restart the connection to continue.");
                }
                else
                {
                    SendError("soc10054+" + soe.Message);
                }
            }
			catch(Exception ex)
			{				
               
                 Close2(); 
				SendError("Receive : " + ex.Message);
				
			}
		}
       

        /// <summary>
        /// Expects a reply of the form "tag@length@name". It returns true when the tag is a file or
        /// image header, after clearing the buffer and starting the download, and while no "\r" has
        /// come, so a header that arrives split over several reads is read once it is complete.
        /// </summary>
        private bool HandleReceiveCommand()
        {
            try
            {
                string fullCommand = receiveBuffer.ToString();
                // Until its "\r" has come, a reply stays in the buffer for the next read to complete.
                if (fullCommand.IndexOf('\r') < 0)
                {
                    return true;
                }
                string SDCBcommand = "incomingheader";
                string SDCBimage = "incomingImageheader";

                // Text with no '@' gives a single element and matches neither tag. A matching tag
                // with missing fields throws and closes the connection.
                string[] tArr = fullCommand.Split('@');

                if (tArr[0] == SDCBcommand)
                {
                    // do cbg transfer
                    int httpLen = Convert.ToInt32(tArr[1]);
                    // The whole buffer is dropped, including anything received after the header in
                    // the same read.
                    receiveBuffer.Remove(0, fullCommand.Length);

                    // The trailing "\r" terminator is stripped from the file name.
                    HandleCBGDownload(tArr[2].Replace("\r", ""), httpLen);
                    

                    return true;
                }
                if (tArr[0] == SDCBimage)
                {
                    // do cbg image transfer
                    int httpLen = Convert.ToInt32(tArr[1]);
                    receiveBuffer.Remove(0, fullCommand.Length);

                    HandleCBGImageDownload(tArr[2].Replace("\r", ""), httpLen);
                    return true;
                } 
                }
            catch (Exception soe)
            {
                Close2();
                SendError("Receive : " + soe.Message);
            }
            
            return false;
        }

           
        private void HandleCBGDownload(string fileName,int fileSize)
        {
            string baseName = System.IO.Path.GetFileName(fileName);
            // The name must be a bare file name: no directory parts, not empty, and not "." or
            // "..". The file is then created in the application folder.
            if (baseName.Length == 0 || baseName != fileName || baseName == "." || baseName == "..")
            {
                throw new ArgumentException("Invalid file name: " + fileName);
            }

            fileTransfer = true;            
            fileLen = fileSize;
            fName = fileName;
            MyFile = new System.IO.FileStream(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" +  fName, FileMode.Create, FileAccess.Write, FileShare.None); 
            // Asks the server to start streaming the body. fileTransfer is already true, so the
            // reply bytes go to the file.
            Send("sendfile");

        }
        private void HandleCBGImageDownload(string fileName, int fileSize)
        {
            fileTransfer = true;
            fileLen = fileSize;
            // Image downloads always overwrite currIA.jpg, whatever name the server sent.
            fName = "currIA.jpg";
            MyFile = new System.IO.FileStream(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + fName, FileMode.Create, FileAccess.Write, FileShare.None);  
            
            Send("sendfile");

        }
        /// <summary>
        /// Ends any file in progress and shuts down the socket. It always raises OnConnectClose,
        /// even if the socket was already closed.
        /// </summary>
        public void Close2()
        {
            try
            {
                // Closes the partial file first, so a dropped connection does not leave it open.
                if (fileTransfer)
                {
                    MyFile.Close();
                    MyFile = null;
                    fileTransfer = false;
                }
                
                if (socket != null)
                {
                    if (socket.Connected) socket.Shutdown(SocketShutdown.Both);
                    socket.Close();
                }
            }
            catch (ObjectDisposedException ode)
            {               
                SendError("Close dispose: " + ode.Message);
            }
            catch (Exception e)
            {               
                SendError("Close ex: " + e.Message);               
            }
            
           oe.ConnectionType=ConnectType;
			if (OnConnectClose != null)
            {OnConnectClose(this, oe);}
        }


		// Raise a socket error, and add error message to variable.
		private void SendError(string error)
		{
			oe.Message = error;
            oe.Port = Port;
			if (OnSocketError != null)
				{OnSocketError(this, oe);}
		}
     

        public void WriteFileData(byte[] fileBank, int count)
        {
            try
            {
              
                MyFile.Write(fileBank, 0, count);

                // Report progress of the music list download
               
                if (fName.Equals("music.xml"))
                {
                    // Percentage of fileLen written so far; for example, 2048 of 8192 bytes gives
                    // 25.
                    cchol = Convert.ToInt16(Convert.ToDouble(MyFile.Length) / Convert.ToDouble(fileLen) * 100);
                    
                    // Raises an update only when the percentage crosses the next 5% step, so small
                    // chunks do not flood listeners.
                    if (cchol >= pr)
                    {
                        pr = cchol + 5;
                        oe.Message = cchol.ToString();
                        if (OnFileReceive != null)
                            OnFileReceive(this, oe);
                    }

                }

                // check if file is completed
                if (MyFile.Length >= fileLen)
                {
                    Close2();
                    // Only music.xml raises OnFileReceived. Image completion is signalled only
                    // through OnConnectClose.
                    if (fName.Equals("music.xml"))
                    {
                        if (OnFileReceived != null)
                            OnFileReceived(this, oe);
                    }
                }


            }
            catch (Exception stre)
            {
                System.Windows.Forms.MessageBox.Show("fix me : " + stre.Message);
                SendError("Close dispose: " + stre.Message);
                Close2();
            }
        }

        private string GetLocalIP()
        {
            try
            {
                System.Net.IPHostEntry hostInfo = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName());

                // Returns the first address the host reports, or "" if there are none or the
                // lookup fails.
                if (hostInfo.AddressList.Length > 0)
                {
                    return hostInfo.AddressList[0].ToString();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

		//private methods/privatevars
		private System.Net.EndPoint RemoteEP;    
                 private int port;
		private AddressFamily AddressF;
		private SocketType SockType;
		private ProtocolType profType;

		//connection type
		private int cType;
		public class ReceiveState
		{
			// Size of receive buffer.
			public const int BufferSize = 4096;

			// Socket the data is received on.
			public Socket socket = null;

			// Receive buffer.
			public byte[] buffer = new byte[BufferSize];
   		}
	}
}
