/*
 * Gives derived forms a logger, a help provider and a resource manager, each bound to the runtime
 * type of the derived form rather than to this base class. The resource manager looks for a
 * CommonStrings resource in the derived form's namespace and assembly. If creating it fails, the
 * failure is only logged, and later reads of Resources throw a MercuryException.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Base form providing logging, help and string resources.
	/// </summary>
	public class MercuryFormBase : System.Windows.Forms.Form
	{
        private ResourceManager _resourceMgr;
        private bool _isResourcesAvailable;
        private Log _log;
        private HelpProvider _helpProvider;

		public MercuryFormBase()
		{
            _log = new Log(this.GetType());
            _helpProvider = new HelpProvider();

            try 
            {
                // GetType() returns the derived type, so a form in another namespace looks up its
                // own CommonStrings resource there.
                _resourceMgr = new System.Resources.ResourceManager(this.GetType().Namespace + ".CommonStrings", this.GetType().Assembly);
                _isResourcesAvailable = true;
            }
            catch(Exception ex)
            {
                _log.Write(LogLevel.Debug, "Unable to load resources into resource manager for {0}.", ex, this.GetType().ToString());
            }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MercuryFormBase));
            this.SuspendLayout();

            resources.ApplyResources(this, "$this"); //icon
            this.Name = "MercuryFormBase";
            this.ResumeLayout(false);
		}

        protected System.Resources.ResourceManager Resources
        {
            get
            {
                // Throws rather than returning null, so callers never receive a null manager.
                if (_isResourcesAvailable)
                    return _resourceMgr;
                else
                    throw new MercuryException("Resources are not available for this assembly.");
            }
        }

        protected System.Windows.Forms.HelpProvider ApplicationHelpProvider
        {
            get
            {
                return _helpProvider;
            }
        }

        protected Log Log
        {
            get
            {
                return _log;
            }
        }

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			
			base.Dispose( disposing );
		}
	}
}
