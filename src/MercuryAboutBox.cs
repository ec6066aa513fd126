/*
 * Shows an about dialog for an application. The constructor keeps the display name and assembly,
 * builds the fixed layout through InitializeComponent, then fills the component list and the title
 * and info labels. InitializeComponent has to run before that filling, because it creates the
 * controls the constructor writes to.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace CALBETEC.Mercury.Common
{
	public class MercuryAboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picCompanyLogo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label txtCopyright;
		private XCtrls.BitmapButton btnClose;
		private System.Windows.Forms.ListBox lbComponents;

		private Assembly _appAssembly;
		private string _friendlyName;
		private System.Windows.Forms.Label txtApplicationInfo;
		private System.Windows.Forms.Label txtFriendlyAppName;
		private System.Windows.Forms.Label label2;

		private System.ComponentModel.Container components = null;

		public MercuryAboutBox(string friendlyName, Assembly appAssembly)
		{
			_friendlyName = friendlyName;
			_appAssembly = appAssembly;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			InitializeComponent();

			//
			// Load the list of assemblies this application references
			//
			AssemblyName[] referencedAssemblies = _appAssembly.GetReferencedAssemblies();
			// Each referenced assembly becomes one "Name       Version: x" entry. Setting Sorted
			// afterwards orders the list by that text, which means by assembly name.
			foreach (AssemblyName an in referencedAssemblies)
			{
				string s = an.Name + "       Version: " + an.Version;
				lbComponents.Items.Add(s);
			}
			lbComponents.Sorted = true;

			this.Text = "About " + _friendlyName;
			txtFriendlyAppName.Text = _friendlyName;
			// The version shown comes from MercurySystemInformation.GetSystemVersion, not from the
			// version of the passed assembly.
			txtApplicationInfo.Text = _appAssembly.GetName().Name + "       Version: " + MercurySystemInformation.GetSystemVersion();
		}

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, then lets the base form
		/// release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer Generated Code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MercuryAboutBox));
			this.picCompanyLogo = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lbComponents = new System.Windows.Forms.ListBox();
			this.btnClose = new XCtrls.BitmapButton();
			this.txtCopyright = new System.Windows.Forms.Label();
			this.txtApplicationInfo = new System.Windows.Forms.Label();
			this.txtFriendlyAppName = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picCompanyLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// picCompanyLogo
			// 
			this.picCompanyLogo.BackColor = System.Drawing.SystemColors.Window;
			this.picCompanyLogo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picCompanyLogo.Image = Image.LogIn;
			this.picCompanyLogo.Location = new System.Drawing.Point(45, 12);
			this.picCompanyLogo.Name = "LogIn";
			this.picCompanyLogo.Size = new System.Drawing.Size(303, 110);
			this.picCompanyLogo.TabIndex = 7;
			this.picCompanyLogo.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(5, 216);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(390, 16);
			this.label1.TabIndex = 9;
			this.label1.Text = "Components used by this application:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbComponents
			// 
			this.lbComponents.Location = new System.Drawing.Point(5, 240);
			this.lbComponents.Name = "lbComponents";
			this.lbComponents.Size = new System.Drawing.Size(388, 108);
			this.lbComponents.TabIndex = 10;
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.SystemColors.Control;
			this.btnClose.BorderColor = System.Drawing.Color.Transparent;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnClose.FocusRectangleEnabled = false;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnClose.Image = null;
			this.btnClose.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.btnClose.ImageBorderEnabled = false;
			this.btnClose.ImageDropShadow = true;
			this.btnClose.ImageFocused = Image.Focus_Small;
			this.btnClose.ImageInactive = Image.Disabled_Small;
			this.btnClose.ImageMouseOver = Image.Focus_Small;
			this.btnClose.ImageNormal = Image.Close_Escape_Small;
			this.btnClose.ImagePressed = Image.Press_Small;
			this.btnClose.InnerBorderColor = System.Drawing.Color.LightGray;
			this.btnClose.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.btnClose.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.btnClose.Location = new System.Drawing.Point(153, 390);
			this.btnClose.Name = "btnClose";
			this.btnClose.OffsetPressedContent = false;
			this.btnClose.Size = new System.Drawing.Size(80, 35);
			this.btnClose.StretchImage = false;
			this.btnClose.TabIndex = 11;
			this.btnClose.Text = "&Close";
			this.btnClose.TextDropShadow = true;
			this.btnClose.TextLocationRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.btnClose.TextLocationRectanglePressed = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.btnClose.TextStringFormatRect = null;
			this.btnClose.UseVisualStyleBackColor = false;
			// 
			// txtCopyright
			// 
			this.txtCopyright.Location = new System.Drawing.Point(5, 176);
			this.txtCopyright.Name = "txtCopyright";
			this.txtCopyright.Size = new System.Drawing.Size(414, 16);
			this.txtCopyright.TabIndex = 12;
			this.txtCopyright.Text = "Copyright © 2005, Northwind Blossom Co. All rights reserved.";
			this.txtCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.txtCopyright.Click += new System.EventHandler(this.txtCopyright_Click);
			// 
			// txtApplicationInfo
			// 
			this.txtApplicationInfo.Location = new System.Drawing.Point(5, 152);
			this.txtApplicationInfo.Name = "txtApplicationInfo";
			this.txtApplicationInfo.Size = new System.Drawing.Size(414, 16);
			this.txtApplicationInfo.TabIndex = 8;
			this.txtApplicationInfo.Text = "ApplicationInfo";
			this.txtApplicationInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtFriendlyAppName
			// 
			this.txtFriendlyAppName.Location = new System.Drawing.Point(5, 128);
			this.txtFriendlyAppName.Name = "txtFriendlyAppName";
			this.txtFriendlyAppName.Size = new System.Drawing.Size(414, 16);
			this.txtFriendlyAppName.TabIndex = 13;
			this.txtFriendlyAppName.Text = "Application Name";
			this.txtFriendlyAppName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.label2.Location = new System.Drawing.Point(5, 354);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(399, 28);
			this.label2.TabIndex = 14;
			this.label2.Text = "Log4net, Copyright © 1999 The Apache Software Foundation. All rights reserved.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MercuryAboutBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(397, 434);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtFriendlyAppName);
			this.Controls.Add(this.txtCopyright);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lbComponents);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtApplicationInfo);
			this.Controls.Add(this.picCompanyLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(407, 470);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(407, 470);
			this.Name = "MercuryAboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About CALBETEC Mercury";
			((System.ComponentModel.ISupportInitialize)(this.picCompanyLogo)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private void txtCopyright_Click(object sender, System.EventArgs e)
		
		{
		
		}

	}
}
