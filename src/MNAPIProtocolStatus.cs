using System;
using System.Web.Services;
using System.Threading;
using CALBETEC.Mercury;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Statistics of the Mercury Message Interface.
	/// </summary>
	[System.Serializable]
	public class MNAPIStatistics
	{
		public MercuryMessageStatus _mnapiMessageState;
		public InternetConnectionStatus _internetConn;

		// Mercury Message Statistics Counters
		public int _mnapiSent;
		public int _mnapiReceived;
		public int _mnapiRetransReceived;
		/// <summary>
		/// Counts messages confirmed by the remote side.
		/// </summary>
		public int _mnapiInConfirmed;		// Incomfirmed Messages
		/// <summary>
		/// Counts confirmations for messages sent from this side.
		/// </summary>
		public int _mnapiOutConfirmed;		// OutConfirmed Message
	}

	/// <summary>
	/// Holds the shared MNAPI statistics with one reader-writer lock per field, so updating one
	/// counter never blocks readers of another.
	/// </summary>
	public class MNAPIProtocolStatus
	{
		/// <summary>
		/// Passed as the lock timeout, so acquiring a lock waits indefinitely instead of timing
		/// out.
		/// </summary>
		public const int INFINITE_TIME = -1;

		// Mercury Statistics of the MNAPI - containing counters, network connection status, and message state
		private MNAPIStatistics _mnapiStats = new MNAPIStatistics();

		// Simple locks to avoid breaking the in-memory state
		[NonSerialized] private ReaderWriterLock lockMNAPIMessageState = new ReaderWriterLock();
		/// <summary>
		/// Each field has its own lock. A reader of several fields can therefore see values from
		/// different moments.
		/// </summary>
		[NonSerialized] private ReaderWriterLock lockMNAPISent = new ReaderWriterLock();
		[NonSerialized] private ReaderWriterLock lockMNAPIReceived = new ReaderWriterLock();
		[NonSerialized] private ReaderWriterLock lockMNAPIRetransReceived = new ReaderWriterLock();
		[NonSerialized] private ReaderWriterLock lockMNAPIInConfirmed = new ReaderWriterLock();
		[NonSerialized] private ReaderWriterLock lockMNAPIOutConfirmed = new ReaderWriterLock();
		[NonSerialized] private ReaderWriterLock lockInternetConnection = new ReaderWriterLock();

		#region Property accessors

		/// <summary>
		/// Thread-safe property indicating the number of messages sent through Mercury
		/// </summary>
		public int MNAPISent
		{
			get
			{
				try
				{
					// Acquiring is inside the try so that finally always runs; the
					// IsReaderLockHeld check keeps it from releasing a lock that was never taken.
					lockMNAPISent.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiSent;
				}
				finally 
				{ 
					if (lockMNAPISent.IsReaderLockHeld) 
						lockMNAPISent.ReleaseReaderLock(); 
				}
			}
			set
			{
				try 
				{
					lockMNAPISent.AcquireWriterLock(INFINITE_TIME);
					// The setter only replaces the value. A read followed by a set, as in
					// MNAPISent = MNAPISent + 1, is not atomic across two threads, so concurrent
					// increments can be lost.
					_mnapiStats._mnapiSent = value;
				}
				finally 
				{ 
					if (lockMNAPISent.IsWriterLockHeld) 
						lockMNAPISent.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Thread-safe property for indicating the number of messages which are received through Mercury
		/// </summary>
		public int MNAPIReceived
		{
			get
			{
				try
				{
					lockMNAPIReceived.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiReceived;
				}
				finally 
				{
					if (lockMNAPIReceived.IsReaderLockHeld) 
						lockMNAPIReceived.ReleaseReaderLock(); 
				}
			}
			set
			{
				try 
				{
					lockMNAPIReceived.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._mnapiReceived = value;
				}
				finally 
				{ 
					if (lockMNAPIReceived.IsWriterLockHeld) 
						lockMNAPIReceived.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Thread-safe property for indicating the number of retransmit messages received through Mercury
		/// </summary>
		public int MNAPIRetransReceived
		{
			get 
			{
				try
				{
					lockMNAPIRetransReceived.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiRetransReceived;
				}
				finally 
				{ 
					if (lockMNAPIRetransReceived.IsReaderLockHeld) 
						lockMNAPIRetransReceived.ReleaseReaderLock(); 
				}
			}
			set
			{
				try
				{
					lockMNAPIRetransReceived.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._mnapiRetransReceived = value;
				}
				finally 
				{ 
					if (lockMNAPIRetransReceived.IsWriterLockHeld) 
						lockMNAPIRetransReceived.ReleaseWriterLock();
				}
			}
		}
		
		/// <summary>
		/// Thread-safe property for indicating the number of messages confirmed not sent out to
		/// Mercury.  These are confirmations of messages remotely sent
		/// </summary>
		public int MNAPIInConfirmed
		{
			get 
			{
				try
				{
					lockMNAPIInConfirmed.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiInConfirmed;
				}
				finally 
				{ 
					if (lockMNAPIInConfirmed.IsReaderLockHeld) 
						lockMNAPIInConfirmed.ReleaseReaderLock(); 
				}
			}
			set
			{
				try
				{
					lockMNAPIInConfirmed.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._mnapiInConfirmed = value;
				}
				finally 
				{ 
					if (lockMNAPIInConfirmed.IsWriterLockHeld) 
						lockMNAPIInConfirmed.ReleaseWriterLock();
				}
			}
		}
		
		/// <summary>
		/// Thread-safe property for indicating the number of confirmed messages sent out to Mercury.
		/// These are confirmations of messages locally sent
		/// </summary>
		public int MNAPIOutConfirmed
		{
			get 
			{
				try
				{
					lockMNAPIOutConfirmed.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiOutConfirmed;
				}
				finally 
				{ 
					if (lockMNAPIOutConfirmed.IsReaderLockHeld) 
						lockMNAPIOutConfirmed.ReleaseReaderLock(); 
				}
			}
			set
			{
				try
				{
					lockMNAPIOutConfirmed.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._mnapiOutConfirmed = value;
				}
				finally 
				{ 
					if (lockMNAPIOutConfirmed.IsWriterLockHeld) 
						lockMNAPIOutConfirmed.ReleaseWriterLock();
				}
			}
		}
		
		
		/// <summary>
		/// Thread-safe property for indicating the state of the Mercury Message Interface
		/// </summary>
		public MercuryMessageStatus MNAPIMessageState
		{
			get
			{
				try
				{
					lockMNAPIMessageState.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._mnapiMessageState;
				}
				finally 
				{ 
					if (lockMNAPIMessageState.IsReaderLockHeld) 
						lockMNAPIMessageState.ReleaseReaderLock(); 
				}
			}
			set
			{
				try
				{
					lockMNAPIMessageState.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._mnapiMessageState = value;
				}
				finally 
				{ 
					if (lockMNAPIMessageState.IsWriterLockHeld) 
						lockMNAPIMessageState.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Thread-safe property for indicating the state of the Mercury network connection.  Offline indicates no information has been 
		/// received by Mercury indicating ANY message whatsoever has been sent to/from the remote node.
		/// </summary>
		public InternetConnectionStatus InternetConnection
		{
			get
			{
				try
				{
					lockInternetConnection.AcquireReaderLock(INFINITE_TIME);
					return _mnapiStats._internetConn;
				}
				finally 
				{ 
					if (lockInternetConnection.IsReaderLockHeld) 
						lockInternetConnection.ReleaseReaderLock(); 
				}
			}
			set
			{
				try
				{
					lockInternetConnection.AcquireWriterLock(INFINITE_TIME);
					_mnapiStats._internetConn = value;
				}
				finally 
				{ 
					if (lockInternetConnection.IsWriterLockHeld) 
						lockInternetConnection.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Returns the live statistics object itself; its public fields can be read and written
		/// there without any of the locks above.
		/// </summary>
		public MNAPIStatistics MNAPIStats
		{
			get { return _mnapiStats; }
		}
		#endregion Property accessors
	}
}
