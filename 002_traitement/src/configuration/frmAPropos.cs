/*
 * Shows the application's name and version and three signatures in a fixed dialog. The constructor
 * builds the controls, then reads the name and version from appSettings. The caller sets the three
 * write-only properties, which fill read-only text boxes, before showing the form. The OK button
 * is both the accept and the cancel button, so Enter and Escape both close the form with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace configuration
{
	/// <summary>
	/// Boîte "A propos de" : nom et version du logiciel (appSettings nom_appli et version) et les
	/// signatures de l'application, du client e-PMSI et du référentiel FINESS.
	/// </summary>
	public class frmAPropos : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lNomVersion;
		private System.Windows.Forms.Label lLibSignatureApplication;
		private System.Windows.Forms.TextBox tbSignatureApplication;
		private System.Windows.Forms.Label lLibSignatureEPop;
		private System.Windows.Forms.TextBox tbSignatureEPop;
		private System.Windows.Forms.Label lLibSignatureFINESS_ref;
		private System.Windows.Forms.TextBox tbSignatureFINESS_ref;
		private System.Windows.Forms.Button btOK;

		public frmAPropos()
		{
			InitializeComponent();
			// A missing key yields null, which the concatenation treats as empty, so the label
			// still shows " version ".
			this.lNomVersion.Text = System.Configuration.ConfigurationSettings.AppSettings["nom_appli"]
				+ " version " + System.Configuration.ConfigurationSettings.AppSettings["version"];
		}

		public string SignatureApplication
		{
			set { this.tbSignatureApplication.Text = value; }
		}

		public string SignatureEPop
		{
			set { this.tbSignatureEPop.Text = value; }
		}

		public string SignatureFINESS_ref
		{
			set { this.tbSignatureFINESS_ref.Text = value; }
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent()
		{
			this.lNomVersion = new System.Windows.Forms.Label();
			this.lLibSignatureApplication = new System.Windows.Forms.Label();
			this.tbSignatureApplication = new System.Windows.Forms.TextBox();
			this.lLibSignatureEPop = new System.Windows.Forms.Label();
			this.tbSignatureEPop = new System.Windows.Forms.TextBox();
			this.lLibSignatureFINESS_ref = new System.Windows.Forms.Label();
			this.tbSignatureFINESS_ref = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lNomVersion
			// 
			this.lNomVersion.AutoSize = true;
			this.lNomVersion.Font = new System.Drawing.Font(this.Font.FontFamily, 12F, System.Drawing.FontStyle.Bold);
			this.lNomVersion.Location = new System.Drawing.Point(12, 12);
			this.lNomVersion.Name = "lNomVersion";
			// 
			// lLibSignatureApplication
			// 
			this.lLibSignatureApplication.AutoSize = true;
			this.lLibSignatureApplication.Location = new System.Drawing.Point(12, 50);
			this.lLibSignatureApplication.Name = "lLibSignatureApplication";
			this.lLibSignatureApplication.Text = "Signature de l'application :";
			// 
			// tbSignatureApplication
			// 
			this.tbSignatureApplication.Location = new System.Drawing.Point(200, 47);
			this.tbSignatureApplication.Name = "tbSignatureApplication";
			this.tbSignatureApplication.ReadOnly = true;
			this.tbSignatureApplication.Size = new System.Drawing.Size(260, 20);
			// 
			// lLibSignatureEPop
			// 
			this.lLibSignatureEPop.AutoSize = true;
			this.lLibSignatureEPop.Location = new System.Drawing.Point(12, 80);
			this.lLibSignatureEPop.Name = "lLibSignatureEPop";
			this.lLibSignatureEPop.Text = "Signature du client e-PMSI :";
			// 
			// tbSignatureEPop
			// 
			this.tbSignatureEPop.Location = new System.Drawing.Point(200, 77);
			this.tbSignatureEPop.Name = "tbSignatureEPop";
			this.tbSignatureEPop.ReadOnly = true;
			this.tbSignatureEPop.Size = new System.Drawing.Size(260, 20);
			// 
			// lLibSignatureFINESS_ref
			// 
			this.lLibSignatureFINESS_ref.AutoSize = true;
			this.lLibSignatureFINESS_ref.Location = new System.Drawing.Point(12, 110);
			this.lLibSignatureFINESS_ref.Name = "lLibSignatureFINESS_ref";
			this.lLibSignatureFINESS_ref.Text = "Signature du référentiel FINESS :";
			// 
			// tbSignatureFINESS_ref
			// 
			this.tbSignatureFINESS_ref.Location = new System.Drawing.Point(200, 107);
			this.tbSignatureFINESS_ref.Name = "tbSignatureFINESS_ref";
			this.tbSignatureFINESS_ref.ReadOnly = true;
			this.tbSignatureFINESS_ref.Size = new System.Drawing.Size(260, 20);
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(385, 145);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.Text = "OK";
			// 
			// frmAPropos
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(475, 180);
			this.Controls.Add(this.lNomVersion);
			this.Controls.Add(this.lLibSignatureApplication);
			this.Controls.Add(this.tbSignatureApplication);
			this.Controls.Add(this.lLibSignatureEPop);
			this.Controls.Add(this.tbSignatureEPop);
			this.Controls.Add(this.lLibSignatureFINESS_ref);
			this.Controls.Add(this.tbSignatureFINESS_ref);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAPropos";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "A propos de";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
