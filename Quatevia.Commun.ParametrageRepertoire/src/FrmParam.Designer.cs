namespace Quatevia.Commun.ParametrageRepertoire
{
	partial class FrmParam
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lRepTravail;
		private System.Windows.Forms.TextBox tbRepTravail;
		private System.Windows.Forms.Button btParcourirTravail;
		private System.Windows.Forms.Label lRepSauvegarde;
		private System.Windows.Forms.TextBox tbRepSauvegarde;
		private System.Windows.Forms.Button btParcourirSauvegarde;
		private System.Windows.Forms.Button btValider;
		private System.Windows.Forms.Button btAnnuler;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent()
		{
			this.lRepTravail = new System.Windows.Forms.Label();
			this.tbRepTravail = new System.Windows.Forms.TextBox();
			this.btParcourirTravail = new System.Windows.Forms.Button();
			this.lRepSauvegarde = new System.Windows.Forms.Label();
			this.tbRepSauvegarde = new System.Windows.Forms.TextBox();
			this.btParcourirSauvegarde = new System.Windows.Forms.Button();
			this.btValider = new System.Windows.Forms.Button();
			this.btAnnuler = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lRepTravail
			// 
			this.lRepTravail.AutoSize = true;
			this.lRepTravail.Location = new System.Drawing.Point(12, 15);
			this.lRepTravail.Name = "lRepTravail";
			this.lRepTravail.Text = "Répertoire de travail :";
			// 
			// tbRepTravail
			// 
			this.tbRepTravail.Location = new System.Drawing.Point(12, 35);
			this.tbRepTravail.Name = "tbRepTravail";
			this.tbRepTravail.Size = new System.Drawing.Size(400, 20);
			this.tbRepTravail.TabIndex = 0;
			// 
			// btParcourirTravail
			// 
			this.btParcourirTravail.Location = new System.Drawing.Point(418, 33);
			this.btParcourirTravail.Name = "btParcourirTravail";
			this.btParcourirTravail.Size = new System.Drawing.Size(30, 23);
			this.btParcourirTravail.TabIndex = 1;
			this.btParcourirTravail.Text = "...";
			this.btParcourirTravail.Click += new System.EventHandler(this.btParcourirTravail_Click);
			// 
			// lRepSauvegarde
			// 
			this.lRepSauvegarde.AutoSize = true;
			this.lRepSauvegarde.Location = new System.Drawing.Point(12, 68);
			this.lRepSauvegarde.Name = "lRepSauvegarde";
			this.lRepSauvegarde.Text = "Répertoire de sauvegarde :";
			// 
			// tbRepSauvegarde
			// 
			this.tbRepSauvegarde.Location = new System.Drawing.Point(12, 88);
			this.tbRepSauvegarde.Name = "tbRepSauvegarde";
			this.tbRepSauvegarde.Size = new System.Drawing.Size(400, 20);
			this.tbRepSauvegarde.TabIndex = 2;
			// 
			// btParcourirSauvegarde
			// 
			this.btParcourirSauvegarde.Location = new System.Drawing.Point(418, 86);
			this.btParcourirSauvegarde.Name = "btParcourirSauvegarde";
			this.btParcourirSauvegarde.Size = new System.Drawing.Size(30, 23);
			this.btParcourirSauvegarde.TabIndex = 3;
			this.btParcourirSauvegarde.Text = "...";
			this.btParcourirSauvegarde.Click += new System.EventHandler(this.btParcourirSauvegarde_Click);
			// 
			// btValider
			// 
			this.btValider.Location = new System.Drawing.Point(292, 125);
			this.btValider.Name = "btValider";
			this.btValider.Size = new System.Drawing.Size(75, 23);
			this.btValider.TabIndex = 4;
			this.btValider.Text = "Valider";
			this.btValider.Click += new System.EventHandler(this.btValider_Click);
			// 
			// btAnnuler
			// 
			this.btAnnuler.Location = new System.Drawing.Point(373, 125);
			this.btAnnuler.Name = "btAnnuler";
			this.btAnnuler.Size = new System.Drawing.Size(75, 23);
			this.btAnnuler.TabIndex = 5;
			this.btAnnuler.Text = "Annuler";
			this.btAnnuler.Click += new System.EventHandler(this.btAnnuler_Click);
			// 
			// FrmParam
			// 
			this.AcceptButton = this.btValider;
			this.CancelButton = this.btAnnuler;
			this.ClientSize = new System.Drawing.Size(460, 160);
			this.Controls.Add(this.lRepTravail);
			this.Controls.Add(this.tbRepTravail);
			this.Controls.Add(this.btParcourirTravail);
			this.Controls.Add(this.lRepSauvegarde);
			this.Controls.Add(this.tbRepSauvegarde);
			this.Controls.Add(this.btParcourirSauvegarde);
			this.Controls.Add(this.btValider);
			this.Controls.Add(this.btAnnuler);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmParam";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Paramétrage des répertoires";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
