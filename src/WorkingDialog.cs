using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;


namespace CALBETEC.Mercury.Common
{
    // Shows a dialog box for performing some work.  The constructor accepts a delegate that is called when the dialog appears.
    // When the delegate is finished processing, the dialog box is closed.  In the event that the work takes too long, there is 
    // a specified timeout value after which the dialog box is closed
	public class WorkingDialog<TRetVal> : System.Windows.Forms.Form
	{
		#region member fields
		
		// Member field linked to the asynchronous delegate
		private Func<TRetVal> m_asyncDelegate;
		/// <summary>
		/// These fields are written on the worker thread and are read by callers after ShowDialog
		/// returns.
		/// </summary>
		private Exception m_error;
		private TRetVal m_returnValue;
		/// <summary>
		/// Starts as Success and is overwritten either by the worker when it finishes or by the
		/// timer when the timeout is reached. A Timeout is final: the worker, finishing later, leaves
		/// it. Both change it under m_resultLock.
		/// </summary>
		private WorkResult m_result = WorkResult.Success;
		private readonly object m_resultLock = new object();
		/// <summary>
		/// The timeout is in seconds and is compared against the elapsed time counted from timer
		/// ticks.
		/// </summary>
		private int m_timeout;
		private TimeSpan m_elapsed = TimeSpan.Zero;

        // required designer member field
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Timer MyTimer;
		private System.Windows.Forms.Label lblElapsed;
		private System.Windows.Forms.ProgressBar progressBar1;
		
		#endregion
		
		#region Constructor
		
		// Accepts a delegate that represents the work to be performed.  Also accepts a timeout value in seconds
		public WorkingDialog(Func<TRetVal> work, int timeout)
		{
			this.InitializeComponent();
			this.ShowInTaskbar      = false;
			// CenterParent takes effect because DoModal passes an owner to ShowDialog.
			this.StartPosition      = FormStartPosition.CenterParent;
			this.m_asyncDelegate    = work;
			this.m_timeout          = timeout;
		}
		public WorkResult WorkResult
		{
			get { return (this.m_result); }
		}
		public Exception Error
		{
			get { return (this.m_error); }
		}

		public TRetVal ReturnValue
		{
			get { return (this.m_returnValue); }
		}

		#endregion

		#region dialog box Event handlers

		/// <summary>
		/// The work starts here, not in the constructor, so the dialog is already on screen before
		/// the background delegate runs. BeginInvoke runs the delegate on a thread-pool thread and
		/// calls OnWorkFinished there.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{		
			// make the status label visible to the user
			this.lblStatus.Visible = true;

			// start the timer so that we can track how long it is taking.
			this.MyTimer.Start();

			// Start the asynchronous delegate.
			this.m_asyncDelegate.BeginInvoke(this.OnWorkFinished, null);
			base.OnShown(e);
		}

		// This method is called by the AsyncDelegate's thread when it is finished
		private void OnWorkFinished(IAsyncResult result)
		{
			// Retrieve the delegate that performed the work.
			System.Runtime.Remoting.Messaging.AsyncResult async = (System.Runtime.Remoting.Messaging.AsyncResult)result;
			// EndInvoke has to be called on the same delegate that began the call, so it is taken
			// back from the AsyncResult.
			Func<TRetVal> myDelegate = (Func<TRetVal>)async.AsyncDelegate;

			// invoke the complete method on the delegate. This will determine if the work successfully completed.
			try
			{
				// EndInvoke rethrows any exception the work threw, which makes this catch the only
				// path by which failures reach Error.
				this.m_returnValue = myDelegate.EndInvoke(result);
				lock (this.m_resultLock)
				{
					// After a timeout the dialog has already closed, and the caller may have disposed
					// it, so there is nothing left to close.
					if (this.m_result == WorkResult.Timeout)
						return;
					this.m_result = WorkResult.Success;
				}
			}
			catch(Exception exception)
			{
				lock (this.m_resultLock)
				{
					if (this.m_result == WorkResult.Timeout)
						return;
					this.m_result = WorkResult.Error;
				}
				this.m_error = exception;
			}
			// A dialog closed and disposed otherwise has no window handle left to close.
			if (!this.IsHandleCreated)
				return;
			// Since we are currently on a background thread, we need to marshal the call to close the dialog box.
			this.Invoke(new MethodInvoker(() =>
			                              	{
			                              		// The timer is stopped on the UI thread before
			                              		// closing, so no further ticks run after the dialog
			                              		// has closed.
			                              		this.MyTimer.Stop();
			                              		this.Close();
			                              	}));
		}

		// This method is executed when the timer expires.  It keeps track of how long the delegate has been
		// executing and closes the dialog when the delegate times out
		private void OnTimerTick(object sender, System.EventArgs e)
		{
			// determine the elapsed time so far
			this.m_elapsed = this.m_elapsed.Add(TimeSpan.FromMilliseconds(this.MyTimer.Interval));

			// if we have exceeded our timeout, close the dialog and update the WorkResult to Timedout
			if(this.m_elapsed.TotalSeconds >= this.m_timeout) 
			{
				this.MyTimer.Stop();
				// Only the dialog is closed; the background work keeps running because nothing
				// here cancels it.
				lock (this.m_resultLock)
					this.m_result = WorkResult.Timeout;
				this.Close();
			}
			// show the time that we have been waiting
			this.lblElapsed.Text = this.m_elapsed.ToString();
		}

		#endregion

		#region public functions

		// Since DialogResult is already a member of a winform object, we create and return our own
		// object to determine if the long running task finished, timed out, or there was an error.
		public WorkResult DoModal(IWin32Window owner)
		{
			// Show the dialog box so the user knows what is happening
			this.ShowDialog(owner);
			// Holds the same value the WorkResult property exposes once the dialog has closed.
			return(this.m_result);
		}

		#endregion

		#region Additional functions

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblStatus = new System.Windows.Forms.Label();
			this.MyTimer = new System.Windows.Forms.Timer(this.components);
			this.lblElapsed = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(153, 7);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(68, 13);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = "Processing...";
			this.lblStatus.Visible = false;
			// 
			// MyTimer
			// 
			this.MyTimer.Interval = 1000;
			this.MyTimer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// lblElapsed
			// 
			this.lblElapsed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblElapsed.AutoSize = true;
			this.lblElapsed.Location = new System.Drawing.Point(153, 32);
			this.lblElapsed.Name = "lblElapsed";
			this.lblElapsed.Size = new System.Drawing.Size(0, 13);
			this.lblElapsed.TabIndex = 1;
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar1.Location = new System.Drawing.Point(2, 25);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(345, 30);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 2;
			// 
			// WorkingDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(348, 56);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.lblElapsed);
			this.Controls.Add(this.lblStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkingDialog";
			this.Text = "Processing";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}

    /// <summary>
    /// Each overload turns its work into a Func&lt;TRet&gt; through Curry and then builds the
    /// dialog through the single-delegate factory. The timeout is in seconds.
    /// </summary>
    public static class WorkingDialog
    {
        public static WorkingDialog<TRet> Create<TRet>(Func<TRet> work, int timeout)
        {
            return new WorkingDialog<TRet>(work, timeout);
        }

        public static WorkingDialog<TRet> Create<TRet, TArg1>(Func<TRet, TArg1> work, TArg1 arg1, int timeout)
        {
            return (Create<TRet>(work.Curry(arg1), timeout));
        }

        public static WorkingDialog<TRet> Create<TRet, TArg1, TArg2, TArg3>(Func<TRet, TArg1, TArg2, TArg3> work, TArg1 arg1, TArg2 arg2, TArg3 arg3, int timeout)
        {
            return (Create<TRet>(work.Curry(arg1, arg2, arg3), timeout));
        }

        public static WorkingDialog<TRet> Create<TRet, TArg1, TArg2, TArg3, TArg4>(Func<TRet, TArg1, TArg2, TArg3, TArg4> work, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, int timeout)
        {
            return (Create<TRet>(work.Curry(arg1, arg2, arg3, arg4), timeout));
        }
    }
}
