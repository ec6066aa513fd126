using System;
using System.Threading;
using System.Resources;
using System.Net;
using System.Net.Sockets;

namespace CALBETEC.Mercury.Common.Sockets
{
	/// <summary>
	/// Listens on a TCP port and hands each accepted connection to a SocketBase instance.
	/// </summary>
	public class MercurySocketConnection : MarshalByRefObject
	{
		private Socket _serverSocket;
		private int _nPort;
		private bool _bStop;
		private bool _bAccepting;
		private Log _log;
		private ResourceManager _resourceMgr;
		private bool _isResourcesAvailable;

		/// <summary>
		/// Attempts to pull the access to the resources object.  This object contains string resources for this
		/// assembly.  The resources are acquired based on the given culture.		
		/// </summary>
		protected ResourceManager Resources
		{
			get
			{
				// Resources is usable only when the constructor managed to build the manager;
				// callers that run without the string table get an exception here instead of a
				// null manager.
				if (_isResourcesAvailable) return _resourceMgr;
				throw new MercuryException("Resources are not available for this assembly.");
			}
		}

		/// <summary>
		/// Provides a Log object that can be used to write log messages and track errors.  Write messages to this
		/// log using it's member function -- Log.Write( LogLevel, "message", ...).  Setting the log level allows
		/// you to set thereshold on log messages to be written.  
		///		LogLevel.Error : indicates a severe problem.  Indicates a "mission critical" failure.
		///		LogLevel.Info : informational message reporting a significant configuration status.
		///		LogLevel.Debug : Information that is useful for a developer to understand some aspect of the application.
		/// </summary>
		protected Log Log
		{
			get { return _log; }
		}

		/// <summary>
		/// Default constructor for a socket object
		/// </summary>
		public MercurySocketConnection()
		{
			// The log is created before the resource manager so that a failure to load the string
			// table can still be logged.
			_log = new Log(this.GetType());

			try
			{
				// The resource base name follows the runtime type, so a subclass in another
				// namespace or assembly looks for its own CommonStrings table.
				this._resourceMgr = new System.Resources.ResourceManager(this.GetType().Namespace + ".CommonStrings", 
															  this.GetType().Assembly); 
				// The manager itself loads nothing yet; this throws when the table is missing.
				this._resourceMgr.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
				this._isResourcesAvailable = true;
			}
			catch(System.Exception rex)
			{
				// A missing string table is logged at Debug and not rethrown, so the object is
				// still constructed; _isResourcesAvailable stays false.
				_log.Write( LogLevel.Debug, "Unable to load resources into resource manager for {0}.", rex, this.GetType().ToString() );
			}
		}

		/// <summary>
		/// Factory method used to create new instances of SocketBase based classes that will explicitly be instantiated
		/// on each thread created to service an incoming connection.
		/// </summary>
		/// <returns></returns>
		public virtual SocketBase CreateSocketInstance()
		{
			// Called once per accepted connection, so each connection gets its own handler object
			// and no handler state is shared between connections.
			return new SocketBase();
		}

		/// <summary>
		/// Binds this instance to a particular listening port.  Does not actually start listening.
		/// To start listening, call ListenOnNewThread to spawn a new thread to accept connections.
		/// </summary>
		/// <param name="port">Port number to bind this class to.</param>
		/// <returns></returns>
		public virtual bool Bindport(int port)
		{
			// The port is stored even if binding fails, because StopListening and the log lines
			// read _nPort later.
			_nPort = port;

			try
			{
				// Create a serverSocket that all client sockets will connect to
				_serverSocket = new Socket(AddressFamily.InterNetwork, 
											SocketType.Stream, 
											ProtocolType.Tcp);

				// Put the socket in blocking mode
				_serverSocket.Blocking = true;

				//Bind the serverSocket to all local addresses on the given port
				_serverSocket.Bind(new IPEndPoint(System.Net.IPAddress.Any, _nPort));
				// Binding does not start listening; Listen on the accept thread calls Listen(50)
				// later, and a failure there is only logged.
				Log.Write(LogLevel.Verbose, "Successfully bound socket to port {0}", _nPort);
			}
			catch(Exception m)
			{
				// Bind errors such as a port already in use are logged and reported as false
				// rather than thrown, so callers must check the return value.
				Log.Write(LogLevel.Error, "Exception occurred when attempting to bind socket to port {0}", m, port);

				return false;
			}			
			
			return true;
		}

		/// <summary>
		/// Starts a new thread which listens for connections given the port information that was specified in the BindPort
		/// call.
		/// </summary>
		public virtual void ListenOnNewThread()
		{
			// The flag stops a second call from starting another accept thread on the same socket
			// while one is running.
			if( !_bAccepting )
			{
				_bAccepting = true;

				// Create a new thread to handle the listen
				Thread producerThread = new Thread(new ThreadStart(Listen));
				producerThread.Start();
			}
		}

		/// <summary>
		/// Attempts to cleanly stop the server socket from accepting more connections.
		/// </summary>
		public virtual void StopListening()
		{
			// The flag is set before the wake-up connection so that the accept thread sees it as
			// soon as Accept returns.
			_bStop = true;
			// Accept blocks without a timeout, so a loopback connection to our own port is needed
			// to wake the thread up to read _bStop.
			TempConnect();
			Log.Write( LogLevel.Info, "Stopped listening on port {0}.", _nPort);
		}

		/// <summary>
		/// Entry point for the ThreadPool.  State is the Socket object to pass to the new handling thread.
		/// </summary>
		/// <param name="state"></param>
		private void WorkerThreadEntry(object state)
		{
			Socket socket = (Socket) state;
			// Runs on a pool thread; the handler is created there, so CreateSocketInstance must be
			// callable from any thread.
			SocketBase server = CreateSocketInstance();
			server.Socket = socket;
			server.OnConnect();
		}

		/// <summary>
		/// Internal listening thread that accepts new connections.  Each accepted connection is handled by a new socket class
		/// instance, on a dedicated thread when few thread pool threads are available, otherwise on the thread pool.
		/// </summary>
		private void Listen()
		{
			try
			{
				// The backlog of 50 is how many pending connections the OS may queue while this
				// thread is between Accept calls.
				_serverSocket.Listen(50);
				Log.Write( LogLevel.Info, "Listening on port {0}.", _nPort);

				while(!_bStop)
				{
					_bAccepting = true;

					//Accept the incoming clients
					Socket clientSocket = _serverSocket.Accept();
					// The connection that woke us may be the one made by TempConnect, so after a
					// stop request it is dropped and the listening socket is closed instead of
					// being handed to a handler.
					if( _bStop )
					{
						try
						{
							clientSocket.Close();							
						}
						catch{}

						try
						{
							_serverSocket.Close();							
						}
						catch{}

						break;
					}

					int availableThreads, dummy;
					// Only worker thread availability matters here; the completion port count is
					// ignored.
					ThreadPool.GetAvailableThreads( out availableThreads, out dummy );

                    // When five or fewer pool threads remain, the connection gets its own thread,
                    // because long-running handlers queued on a nearly exhausted pool could wait
                    // indefinitely.
                    if( availableThreads <= 5)
					{
						Log.Write( LogLevel.Verbose, "Connection accepted, spawning a new thread to run a socket class.");
					
						Thread session = null;
					
						SocketBase server = CreateSocketInstance();
						server.Socket = clientSocket;
						session = new Thread(new ThreadStart(server.OnConnect));
						session.Start();
					}
					else
					{
						Log.Write( LogLevel.Verbose, "Connection accepted, adding a thread request to the thread pool to run a socket class.");
						ThreadPool.QueueUserWorkItem( new WaitCallback(WorkerThreadEntry), clientSocket );	
					}
				}

				// Cleared only on a normal stop; after an exception below it stays true, so
				// ListenOnNewThread will not restart listening.
				_bAccepting = false;
			}
			catch(Exception m)
			{
				// Any socket error ends the accept loop; it is logged and the thread exits without
				// rethrowing, so no further connections are accepted, and the port is released.
				Log.Write( LogLevel.Error, "An exception occurred while listening for connections.  Listening thread is exiting without raising an exception.", m);
				try
				{
					_serverSocket.Close();
				}
				catch{}
			}
		}

		/// <summary>
		/// When it's time to terminate the listening thread, one last socket connection to itself is made to wake it
		/// up.  This function wakes the listener up.
		/// </summary>
		/// <returns></returns>
		private bool TempConnect()
		{
			Socket s = null;
			try
			{
				s = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, 
					System.Net.Sockets.SocketType.Stream, 
					System.Net.Sockets.ProtocolType.Tcp);
				// Connects over IPv4 loopback, which reaches the listener because it is bound to
				// IPAddress.Any on the same port.
				s.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, _nPort));	
				s.Close();
			}
			catch
			{
				// A failed connect still releases the socket.
				if (s != null) s.Close();
			}
			// Always returns true; a failed connect is ignored, and then the accept thread stays
			// blocked until some other client connects.
			return true;
		}
	}
}
