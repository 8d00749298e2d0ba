/*
 * Shows a report in an embedded web browser, in a window titled with the label given to the
 * constructor. Callers construct the form, then call ViewLog with the report's location. The
 * toolbar buttons hand printing, saving and back/forward history to the browser control. Each
 * action catches any exception and shows an information message instead. On load the form takes
 * its owner's icon.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace traitement.rapport
{
	/// <summary>
	/// Description résumée de OFrmLog.
	/// </summary>
	public class OFrmLog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.WebBrowser webViewLog;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton btPrint;
		private System.Windows.Forms.ToolStripButton btSave;
		private System.Windows.Forms.ToolStripButton btPagePrec;
		private System.Windows.Forms.ToolStripButton btPageSuiv;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OFrmLog(string sLibLog2View)
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();

			// Runs after InitializeComponent, so it replaces the designer title "OFrmLog".
			this.Text= sLibLog2View;
		}
		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OFrmLog));
			this.webViewLog = new System.Windows.Forms.WebBrowser();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.btPrint = new System.Windows.Forms.ToolStripButton();
			this.btSave = new System.Windows.Forms.ToolStripButton();
			this.btPagePrec = new System.Windows.Forms.ToolStripButton();
			this.btPageSuiv = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// webViewLog
			// 
			this.webViewLog.AllowWebBrowserDrop = false;
			this.webViewLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.webViewLog.Location = new System.Drawing.Point(0, 28);
			this.webViewLog.MinimumSize = new System.Drawing.Size(20, 20);
			this.webViewLog.Name = "webViewLog";
			this.webViewLog.Size = new System.Drawing.Size(738, 334);
			this.webViewLog.TabIndex = 0;
			this.webViewLog.WebBrowserShortcutsEnabled = false;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btPrint,
            this.btSave,
            this.btPagePrec,
            this.btPageSuiv});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(738, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btPrint
			// 
			this.btPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btPrint.Image = ((System.Drawing.Image)(resources.GetObject("btPrint.Image")));
			this.btPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btPrint.Name = "btPrint";
			this.btPrint.Size = new System.Drawing.Size(23, 22);
			this.btPrint.Text = "Impression";
			this.btPrint.Click += new System.EventHandler(this.btPrint_Click);
			// 
			// btSave
			// 
			this.btSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btSave.Image = ((System.Drawing.Image)(resources.GetObject("btSave.Image")));
			this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(23, 22);
			this.btSave.Text = "Sauvegarde du fichier";
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			// 
			// btPagePrec
			// 
			this.btPagePrec.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btPagePrec.Image = ((System.Drawing.Image)(resources.GetObject("btPagePrec.Image")));
			this.btPagePrec.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btPagePrec.Name = "btPagePrec";
			this.btPagePrec.Size = new System.Drawing.Size(23, 22);
			this.btPagePrec.Text = "Page précédente";
			this.btPagePrec.Click += new System.EventHandler(this.btPagePrec_Click);
			// 
			// btPageSuiv
			// 
			this.btPageSuiv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btPageSuiv.Image = ((System.Drawing.Image)(resources.GetObject("btPageSuiv.Image")));
			this.btPageSuiv.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btPageSuiv.Name = "btPageSuiv";
			this.btPageSuiv.Size = new System.Drawing.Size(23, 22);
			this.btPageSuiv.Text = "Page suivante";
			this.btPageSuiv.Click += new System.EventHandler(this.btPageSuiv_Click);
			// 
			// OFrmLog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(738, 361);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.webViewLog);
			this.Name = "OFrmLog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "OFrmLog";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.OFrmLog_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OFrmLog_Load(object sender, System.EventArgs e)
		{
			// Needs the form to be shown with an owner; without one, Owner is null and this line
			// throws.
			this.Icon= this.Owner.Icon;

		}

		public void ViewLog(string sLog2View)
		{
			try
			{
				// The Uri constructor throws on a relative or malformed string, which reaches the
				// catch below; an absolute file path becomes a file URI.
				webViewLog.Url= new Uri(sLog2View);
				webViewLog.Show();
			}
			catch
			{
				MessageBox.Show("Problème d'affichage du rapport d'erreur", "Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void btPrint_Click(object sender, System.EventArgs e)
		{
			try
			{
				webViewLog.ShowPrintDialog();
			}
			catch
			{
				MessageBox.Show("Problème lors de l'impression", "Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void btSave_Click(object sender, System.EventArgs e)
		{
			try
			{
				webViewLog.ShowSaveAsDialog();
			}
			catch
			{
				MessageBox.Show("Problème lors de la sauvegarde", "Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void btPagePrec_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Steps back through the pages visited since ViewLog set the Url.
				webViewLog.GoBack();
			}
			catch
			{
				MessageBox.Show("Problème lors de la sauvegarde", "Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		private void btPageSuiv_Click(object sender, System.EventArgs e)
		{
			try
			{
				webViewLog.GoForward();
			}
			catch
			{
				MessageBox.Show("Problème lors de la sauvegarde", "Information", MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}
	}

}
