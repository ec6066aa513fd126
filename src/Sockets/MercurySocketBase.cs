using System;
using System.Data;
using System.Threading;
using System.Text;
using System.IO;
using CALBETEC.Mercury.Common;
using System.Net.Sockets;
using CALBETEC.Mercury.Common.Sockets;

namespace CALBETEC.Mercury.Common.Sockets
{
	/// <summary>
    /// This class creates socket objects that are used to facilitate sending and receiving data from Mercury
    /// Servers.
	/// </summary>
	public class MercurySocketBase : SocketBase
	{
        /// <summary>
        /// Each frame starts with a 4-byte int length of the payload, copied from an int in host
        /// byte order.
        /// </summary>
        private const int MSG_LENGTH_SPECIFIER_LEN = 4;
        private Thread _receivingThread;
        private byte[] _sendBuffer;
        private byte[] _receiveBuffer;
        /// <summary>
        /// Set by Shutdown so receive errors caused by closing return ST_SOCKET_CLOSED instead of
        /// throwing.
        /// </summary>
        private bool _shutDown;

        /// <summary>
        /// This overload constructor instantiates the MercurySocketBase class and is used to send
        /// and receive data from Mercury Servers.
        /// </summary>
        public MercurySocketBase()
        {
        }

        #region public methods

        public override void OnConnect()
        {
        }

        /// <summary>
        /// Opens a socket connection to a server.
        /// </summary>
        /// <param name="ipAddress">IP Address to connect to.</param>
        /// <param name="port">Port to connect to.</param>
        public void Open(string ipAddress, int port)
        {
            Open(ipAddress, port, true, true);
        }
        /// <summary>
        /// Opens a socket connection to a server.
        /// </summary>
        /// <param name="ipAddress">String IP Address to connect to.</param>
        /// <param name="port">Port to connect to.</param>
        /// <param name="bLogSuccess">Indicates whether or not to log the successful opening of the connection.</param>
        /// <param name="bLogFailure">Indicates whether or not to log failure to open the connection.</param>
        public void Open(string ipAddress, int port, bool bLogSuccess, bool bLogFailure)
        {
            try
            {
                Connect(ipAddress, port, bLogSuccess, bLogFailure);
                if (bLogSuccess)
                    this.Log.Write(LogLevel.Info, "Connected successfully to IP {0} on port {1}.", ipAddress, port);
            }
            catch (Exception ex)
            {
                if (bLogFailure)
                    this.Log.Write(LogLevel.Warn, "Error occured opening a socket connection to IP {0} on port {1}.", ex, ipAddress, port);

                // Every connect failure reaches the caller as a MercuryException with ErrorID 0
                // and the cause as inner.
                throw new MercuryException("Connection failed.", ex);
            }
        }
        /// <summary>
        /// Adds the given string data to the object's send buffer.
        /// </summary>
        /// <param name="data">String data to be added to the buffer.</param>
        public void AddToSendBuffer(string data)
        {
            //Add data to the buffer.
            this.AddToSendBuffer(Encoding.ASCII.GetBytes(data));
        }
        /// <summary>
        /// Adds the given data to the object's send buffer.
        /// </summary>
        /// <param name="data">Byte array of data to be added to the buffer.</param>
	    public void AddToSendBuffer(byte[] data)
        {
            // The same lock guards _sendBuffer in ClearSendBuffer, SendBuffer and SendData; a null
            // array throws and is rewrapped.
            lock (this)
            {
                try
                {
                    //Check if data is already in the buffer.
                    if (_sendBuffer == null)
                    {
                        // The bytes are copied, so later changes to the caller's array do not
                        // alter what gets sent.
                        _sendBuffer = new byte[data.Length];
                        /* copy data to the send buffer */
                        Buffer.BlockCopy(data, 0, _sendBuffer, 0, data.Length);
                    }
                    else
                    {
                        //Add the new data to the buffer.
                        byte[] newBuffer = MergeTwoByteArrays(_sendBuffer, data);
                        _sendBuffer = new byte[newBuffer.Length];
                        /* copy merged data to the send buffer */
                        Buffer.BlockCopy(newBuffer, 0, _sendBuffer, 0, newBuffer.Length);
                    }
                }
                catch (Exception ex)
                {
                    this.Log.Write(LogLevel.Error, "Failed to add data to the send buffer.", ex);

                    throw new MercuryException("Unable to add data to the buffer.", ex);
                }
            }
        }
        /// <summary>
        /// Clears the contents of the object's send buffer.
        /// </summary>
        public void ClearSendBuffer()
        {
            lock(this)
            {
                _sendBuffer = null;
            }
        }
        /// <summary>
        /// Sends the entire contents of the object's buffer.
        /// </summary>
	    public int SendBuffer()
        {
            // Example: a 10-byte buffer goes out as a 14-byte frame whose first 4 bytes hold 10.
            int nBytesSent = 0;
            try
            {
                lock (this)
                {
                    //Send the contents of the buffer, then clear the buffer.
                    if (_sendBuffer != null && _sendBuffer.Length > 0 && IsConnected())
                    {
                        // prepend the message with the length
                        byte[] prependedBuffer = new byte[_sendBuffer.Length + MSG_LENGTH_SPECIFIER_LEN];
                        /* copy length to buffer */
                        Buffer.BlockCopy(new int[] { _sendBuffer.Length }, 0, prependedBuffer, 0, MSG_LENGTH_SPECIFIER_LEN);
                        /* copy original buffer data to buffer */
                        Buffer.BlockCopy(_sendBuffer, 0, prependedBuffer, MSG_LENGTH_SPECIFIER_LEN, _sendBuffer.Length);

                        nBytesSent = base.Send(prependedBuffer);
                        // The buffer is cleared only after Send returns, so a failed send leaves
                        // its data queued; re-entering the lock is allowed.
                        ClearSendBuffer();
                    }
                    else
                    {
                        // A connected socket with an empty buffer returns 0, but a closed socket
                        // throws even when nothing is queued.
                        if (!IsConnected())
                            throw new Exception("No socket connection established.");
                        else
                            nBytesSent = 0;
                    }
                }

                return nBytesSent;
            }
            catch (Exception ex)
            {
                this.Log.Write(LogLevel.Error, "An error occured while attempting to send the data from the buffer.", ex);

                throw new MercuryException("An error occured while attempting to send the buffer data.", ex);
            }
	     }

        /// <summary>
        /// Sends the given data to the object's active <see cref="Socket"/> connection.
        /// </summary>
        /// <param name="data">Data to be sent.</param>
        /// <returns>Integer number of bytes sent.</returns>
        public int SendData(byte[] data)
        {
            try
            {
                if (IsConnected())
                {
                    // prepend the length of the message
                    byte[] prependedBuffer = new byte[data.Length + MSG_LENGTH_SPECIFIER_LEN];
                    // The lock keeps this frame from interleaving with a concurrent SendBuffer or
                    // SendData on the same socket.
                    lock (this)
                    {
                        /* copy length to buffer */
                        Buffer.BlockCopy(new int[] { data.Length }, 0, prependedBuffer, 0, MSG_LENGTH_SPECIFIER_LEN);
                        /* copy original buffer data to buffer */
                        Buffer.BlockCopy(data, 0, prependedBuffer, MSG_LENGTH_SPECIFIER_LEN, data.Length);

                        base.Send(prependedBuffer);
                    }
                    // This is the framed length (payload plus 4), not the count returned by Send.
                    return prependedBuffer.Length;
                }
                else
                    throw new Exception("No socket connection established.");
            }
            catch (Exception ex)
            {
                this.Log.Write(LogLevel.Error, "An error occured while attempting to send data on the socket.", ex);
                throw new MercuryException("An error occured while attempting to send data.", ex);
            }
        }
        /// <summary>
        /// Sends the given data to the object's active <see cref="Socket"/> connection.
        /// </summary>
        /// <param name="data">Data to be sent.</param>
        /// <returns>Integer number of bytes sent.</returns>
        public int SendData(string data)
        {
            //Send the data.
            return SendData(Encoding.ASCII.GetBytes(data));
        }
        /// <summary>
        /// Listens asynchronously for incoming data on the current socket connection.  This method spawns a new thread
        /// to monitor the socket connection.  The method returns immediately after the thread of execution is created.
        /// </summary>
        public void ReceiveOnNewThread()
        {
            try
            {
                // Only one receiving thread may be alive; a finished one is replaced by a new
                // thread.
                if (_receivingThread == null)
                {
                    // Receiving is empty here, so the thread only does work when a subclass
                    // overrides it.
                    _receivingThread = new Thread(new ThreadStart(Receiving));
                    _receivingThread.Start();
                }
                else if (!_receivingThread.IsAlive)
                {
                    _receivingThread = new Thread(new ThreadStart(Receiving));
                    _receivingThread.Start();
                }
                else
                    throw new Exception("This socket is already listening on a seperate thread.");
            }
            catch (Exception ex)
            {
                this.Log.Write(LogLevel.Error, "Error occured attempting to create a new thread to listen for incoming " +
                   "data on this socket.", ex);
                throw new MercuryException("Error occured attempting to create a new thread to listen for incoming " +
                    "data on this socket.", ex);
            }
        }
        /// <summary>
        /// Represents the member of the <see cref="MercurySocketBase"/> class that will be passed to the 
        /// object's <see cref="Thread"/> object if a seperate <see cref="Thread"/> of execution is 
        /// created through use of <see cref="ReceiveOnNewThread"/>.
        /// </summary>
        public virtual void Receiving()
        {
        }
        /// <summary>
        /// Receives the first data packet on the socket stream and returns it in a byte array.  
        /// </summary>
        /// <param name="data">Byte array that will hold the data being received.</param>
        /// <returns>Integer number of bytes read for the transaction.</returns>
        public int ReceiveData(ref byte[] data, int timeOut)
        {
            try
            {
                //Create the default storage array for received data and an integer count variable.
                byte[] buf = new byte[1024];
                int nCount = 0;

                // Bytes kept from an earlier read are parsed first, without reading the socket.
                if (_receiveBuffer != null && _receiveBuffer.Length > 0)
                {
                    nCount = _receiveBuffer.Length;
                    // A message kept back by a timeout can be longer than the default buffer.
                    buf = new byte[Math.Max(buf.Length, nCount)];
                    Buffer.BlockCopy(_receiveBuffer, 0, buf, 0, _receiveBuffer.Length);
                    _receiveBuffer = null;
                }
                else
                {
                    //Retrieve the data from the socket connection and set the data parameter.
                    nCount = Receive(buf, buf.Length, 0, SocketFlags.None, timeOut);
                    // A timeout is returned as-is and leaves data untouched.
                    if (nCount == ST_SOCKET_TIMEOUT)
                    {
                        return nCount;
                    }
                }

                //if there are no bytes available, the socket was closed
                if (nCount == 0)
                {
                    // A zero-byte read means the peer closed the connection.
                    this.Log.Write(LogLevel.Verbose, "Received 0 bytes, connected socket has been shut down.", buf, true);
                    return 0;
                }
                
                this.Log.Write(LogLevel.Verbose, "Data initially received on the socket.", buf, true);

                //starts off by transaltion number of bytes received into true integer value
                //if it contains data
                if (nCount >= MSG_LENGTH_SPECIFIER_LEN)
                {
                    // retrieve message length
                    int[] msgLength = new int[1];
                    // The first 4 bytes are read back as an int in host byte order, matching how
                    // SendData writes them.
                    Buffer.BlockCopy(buf, 0, msgLength, 0, MSG_LENGTH_SPECIFIER_LEN);
                    int msgLen = msgLength[0];

                    // A negative length is thrown here, caught below and rewrapped while the
                    // socket is still connected.
                    if (msgLen < 0)
                        throw new MercuryException("Received an invalid message length of " + msgLen + " bytes.");

                    /* if the entire data packet has been received, the message will be correct */
                    if (msgLen == nCount - MSG_LENGTH_SPECIFIER_LEN)
                    {
                        // Example: 14 bytes read with a header of 10 means exactly one whole
                        // message.
                        this.Log.Write(LogLevel.Verbose, "All data received in initial transmission.");
                        data = new byte[msgLen];
                        Buffer.BlockCopy(buf, MSG_LENGTH_SPECIFIER_LEN, data, 0, msgLen);
                    }
                    else if (msgLen < nCount - MSG_LENGTH_SPECIFIER_LEN)
                    {
                        // Example: 20 bytes read with a header of 10 gives a 10-byte message and 6
                        // bytes kept for the next call.
                        this.Log.Write(LogLevel.Verbose, "Received multiple mercury data transmissions at one time, parsing out first transmission and storing the remaining data in the receive buffer.");
                        /* we have gotten more than one message, which can happen if
                         * there is a long period of transmission/reception, followed
                         * by a data flush.  We only want to report 1 packet at a time to the
                         * client, so we need to capture any remaining data received after the picked
                         * off packet, and store the information in the buffer for the next read
                         * of the socket.
                         * */

                        //Store the first packet of data received in the data parameter.
                        data = new byte[msgLen];
                        Buffer.BlockCopy(buf, MSG_LENGTH_SPECIFIER_LEN, data, 0, msgLen);

                        //Place remaining data into the receive buffer.
                        byte[] extraData = new byte[nCount - (msgLen + MSG_LENGTH_SPECIFIER_LEN)];
                        Buffer.BlockCopy(buf, msgLen + MSG_LENGTH_SPECIFIER_LEN, extraData, 0,
                            (nCount - (msgLen + MSG_LENGTH_SPECIFIER_LEN)));
                        // When this read came from the kept bytes, that field was nulled above, so
                        // the leftover replaces it.
                        if (_receiveBuffer == null)
                        {
                            _receiveBuffer = new byte[extraData.Length];
                            Buffer.BlockCopy(extraData, 0, _receiveBuffer, 0, extraData.Length);
                        }
                        else
                        {
                            _receiveBuffer = MergeTwoByteArrays(_receiveBuffer, extraData);
                        }
                        this.Log.Write(LogLevel.Verbose, "Added data to the receive buffer.", _receiveBuffer, true);
                        //we're done - the next call to Receive will retrieve the next message.
                    }
                    /* this next clause will not be hit unless there is a violation of the 
                     * mercury protocol, or the packet is fragmented over two sends. */
                    else /* ( msgLen > nCount - 4 ) */
                    {
                        // The payload is assembled without its header; later reads ask for no more
                        // than the bytes still owed.
                        this.Log.Write(LogLevel.Verbose, "Did not receive the entire mercury transmission of {0} bytes on a single receive, looping until remaining data is received.", msgLen);
                        /* store initial data */
                        MemoryStream received = new MemoryStream();
                        received.Write(buf, MSG_LENGTH_SPECIFIER_LEN, nCount - MSG_LENGTH_SPECIFIER_LEN);

                        int totReceived = nCount - MSG_LENGTH_SPECIFIER_LEN;
                        /* receive remaining data */
                        while (msgLen > totReceived)
                        {
                            /* get next chunk, receving a maximum number of charactors up to the 
                             * remaining message size or the chunk buffer size, whichever is smaller */
                            nCount = Receive(buf, Math.Min(buf.Length, msgLen - totReceived), 0, SocketFlags.None, timeOut);
                            // Each read is capped at the bytes still owed, so the next frame's
                            // bytes are not read into this message.
                            this.Log.Write(LogLevel.Verbose, "Received {0} more bytes of data.", nCount);
                            
                            if (nCount == ST_SOCKET_TIMEOUT)
                            {
                                // Keep what has arrived, with its length, so the next call carries
                                // on with this message instead of reading its rest as a new one.
                                _receiveBuffer = MergeTwoByteArrays(BitConverter.GetBytes(msgLen), received.ToArray());
                                return nCount;
                            }

                            // The peer closed the connection before the whole message arrived.
                            if (nCount == 0)
                            {
                                this.Log.Write(LogLevel.Verbose, "Received 0 bytes, connected socket has been shut down.");
                                // The partial message is dropped when the peer closes part way
                                // through.
                                return 0;
                            }

                            received.Write(buf, 0, nCount);
                            totReceived += nCount;
                        }
                        // Only the payload is returned, with the length prefix removed.
                        data = received.ToArray();
                    }
                }
                else
                {
                    /* the data is in an unrecognizable format */
                    this.Log.Write(LogLevel.Verbose, "Data does not appear to be in proper mercury data format; no " +
                            "size number with a space seperator was found at the beginning of the " +
                            "transmission to indicate the leading transmission size.", buf, true);
                    // Fewer than 4 bytes cannot hold a length, so they are returned raw as the
                    // whole message.
                    data = new byte[nCount];
                    Buffer.BlockCopy(buf, 0, data, 0, nCount);
                }
                this.Log.Write(LogLevel.Verbose, "ReceiveData completed.", data, true);
                return data.Length;
            }
            catch (Exception ex)
            {
                // After Shutdown every failure reads as a closed socket; before it, only a lost
                // connection does.
                if (!_shutDown)
                {
                    if (!IsConnected())
                    {
                        this.Log.Write(LogLevel.Debug, "Socket is no longer connected, exiting method.", ex);
                        return ST_SOCKET_CLOSED;
                    }
                    else
                    {
                        this.Log.Write(LogLevel.Error, "Error while receiving.", ex);
                        throw new MercuryException("Error occured while receiving data.", ex);
                    }
                }
                else
                    return ST_SOCKET_CLOSED;
            }
        }
        /// <summary>
        /// Shuts down the object's active thread of execution, closes the active <see cref="Socket"/> connection, 
        /// and cleans up all applicable objects and memory.
        /// </summary>
        public void Shutdown()
        {
            // The flag is set first so the receiving thread's errors from the socket closing are
            // treated as a normal close.
            _shutDown = true;
            /* this block of code shuts down the socket connection and interrupts
             * the device receiving thread until it ends.
             * */
            try
            {

                try
                {
                    /* shut down the connection */
                    Socket.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                    /* this is just a bullet-proofing catch, if the device receiving thread hasn't
                     * been started, then exceptions will be thrown trying to shut down */
                }
                // The socket is closed before the thread is stopped so a blocked receive can end.
                Close();

                /* interrupt the thread of execution used to receive incoming data */
                if (_receivingThread != null)
                {
                    // The thread is interrupted every 100 ms; after 100 tries, about 10 seconds,
                    // Abort is also called on each pass.
                    int interruptceAttempts = 0;
                    while (_receivingThread.IsAlive)
                    {
                        _receivingThread.Interrupt();
                        Thread.Sleep(100);
                        interruptceAttempts++;

                        if (interruptceAttempts > 100)
                            _receivingThread.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                // Shutdown never throws; failures here are only logged.
                this.Log.Write(LogLevel.Error, "Encountered an error attempting to shutdown the socket.  " +
                    "This error is not being raised to the caller, method will exit without incident.", ex);
            }
        }

        /// <summary>
        /// Indicates whether or not the <see cref="Socket"/> is trying to shutdown or close the connection.
        /// </summary>
        /// <returns>Flag indicating whether or not the connection is attempting to shut down.</returns>
        public bool IsShuttingDown()
        {
            return _shutDown;
        } 
	    #endregion public methods

        #region private methods

        /// <summary>
        /// Merges the two given byte arrays into one array and returns the result.
        /// </summary>
        /// <param name="first">Byte array data</param>
        /// <param name="second">Byte array data</param>
        /// <returns>Merged array containing first and second.</returns>
        private byte[] MergeTwoByteArrays(byte[] first, byte[] second)
        {
            // Always returns a new array and leaves both inputs unchanged; a null input throws.
            byte[] merged = new byte[first.Length + second.Length];
            /* copy first array */
            Buffer.BlockCopy(first, 0, merged, 0, first.Length);
            /* copy second array */
            Buffer.BlockCopy(second, 0, merged, first.Length, second.Length);
            return merged;
        }
        #endregion
	}
}
