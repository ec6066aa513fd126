using System;
using System.Data;
using System.Data.SqlClient;

namespace CALBETEC.Mercury.Common.Data
{
	/// <summary>
	/// Owns one connection and one transaction. State moves from Open to Committed or RolledBack
	/// once, and either step closes the connection.
	/// </summary>
	public class MercuryDataTransaction : IDisposable
	{
	    private IDbConnection _conn;
	    private IDbTransaction _trans;

		private TransactionState _transactionState;
		private bool disposed;

		/// <summary>
		/// Throws unless the transaction is open, so no command can be enlisted after commit or
		/// rollback.
		/// </summary>
		public IDbTransaction Transaction
		{
			get
			{
				if (_transactionState == TransactionState.Open)
				{
					return _trans;
				}
				else
				{
					throw new System.Exception("Transaction is not open.");
				}
			}
		}
        
        // Use this to specify which database this transaction will apply to
        public MercuryDataTransaction(Database database)
        {
            try
            {
                _conn = DataAccess.CreateConnection(database);
                _conn.Open();
                _trans = _conn.BeginTransaction();
                _transactionState = TransactionState.Open;
            }
            catch (Exception x)
            {
                _transactionState = TransactionState.None;
                // No connection is there to close when creating it threw.
                if (_conn != null && _conn.State != ConnectionState.Closed)
                {
                    _conn.Close();
                }
                throw x;
            }
        }

        // Use this to construct a Mercury Data Transaction based on a provided
        // IDbConnection object. The connection will be opened if it is
        // not already opened.
        public MercuryDataTransaction(IDbConnection connection)
        {
            try
            {
                // A caller-supplied connection is still closed here on failure and by Commit,
                // Rollback and Dispose.
                _conn = connection;
                if (_conn.State != ConnectionState.Open)
                {
                    _conn.Open();
                }
                _trans = _conn.BeginTransaction();
                _transactionState = TransactionState.Open;
            }
            catch (Exception x)
            {
                _transactionState = TransactionState.None;
                if (_conn.State != ConnectionState.Closed)
                {
                    _conn.Close();
                }
                throw x;
            }
        }

		~MercuryDataTransaction()
		{
			Dispose(false);
		}

		public void Rollback()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(this.GetType().FullName, "Attempted to rollback a disposed transaction object.  Disposed objects cannot be accessed.");
			}

			try
			{
				// A repeated Rollback does nothing. A Rollback after Commit throws.
				if (_transactionState == TransactionState.RolledBack)
				{
					// already rolled back don't do anything
					return;
				}
				else if (_transactionState == TransactionState.Open)
				{
					_trans.Rollback();
					_transactionState = TransactionState.RolledBack;
					_conn.Close();
				}
				else
				{
					throw new System.Exception("Unable to rollback transaction since it is not in an open state.");
				}
			}
			catch (Exception x)
			{
				if (_conn.State != ConnectionState.Closed)
				{
					_conn.Close();
				}
				throw x;
			}
		}

		public void Commit()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(this.GetType().FullName, "Attempted to commit a disposed transaction object.  Disposed objects cannot be accessed.");
			}

			try
			{
				// A repeated Commit does nothing. A Commit after Rollback throws.
				if (_transactionState == TransactionState.Committed)
				{
					// already committed so don't do anything
					return;
				}
				else if (_transactionState == TransactionState.Open)
				{
					// Cleared before committing, so if Commit throws the state is neither Open nor
					// Committed. A later Commit or Rollback then throws, and Dispose does not try
					// to roll back.
					_transactionState = TransactionState.None;
					_trans.Commit();
					_transactionState = TransactionState.Committed;
					_conn.Close();
				}
				else
				{
					throw new System.Exception("Unable to commit a transaction since it is not in an open state.");
				}
			}
			catch (Exception x)
			{
				if (_conn.State != ConnectionState.Closed)
				{
					_conn.Close();
				}
				throw x;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The finalizer path touches neither connection nor transaction, since they may
			// already have been finalized.
			if (!this.disposed)
			{
				if (disposing)
				{
					// If open then rollback
					if (_transactionState == TransactionState.Open 
                        && _conn.State != ConnectionState.Closed 
                        && _conn.State != ConnectionState.Broken)
					{
						// Rolls back only on a usable connection; a closed or broken one would
						// make Rollback throw.
						_trans.Rollback();
					}

					// Close the connection if any transactions are not complete rolling
					// them back. This is done so we can call this method for good
					// measure when there are exceptions and we want to ensure the
					// connection is closed
                    if (_conn.State != ConnectionState.Closed)
					{
						_conn.Close();
					}

					// The transaction is disposed even after Commit or Rollback.
					_trans.Dispose();
				}
			}
			// Set even on the finalizer path, so later Commit or Rollback calls throw
			// ObjectDisposedException.
			disposed = true;
		}

		private enum TransactionState
		{
			None,
			Open,
			Committed,
			RolledBack
		}
	}
}
