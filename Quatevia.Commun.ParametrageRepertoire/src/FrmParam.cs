/*
 * Edits the working and backup directories kept in the user settings. The constructor fills both
 * text boxes from Settings. The browse buttons open a folder dialog on the current text. Valider
 * checks both directories, saves the trimmed values and closes, while Annuler closes without
 * saving.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Quatevia.Commun.ParametrageRepertoire.Properties;

namespace Quatevia.Commun.ParametrageRepertoire
{
	/// <summary>
	/// Paramétrage des répertoires de travail et de sauvegarde de l'utilisateur.
	/// Les valeurs ne sont enregistrées que si les deux répertoires sont renseignés et existent.
	/// </summary>
	public partial class FrmParam : Form
	{
		public FrmParam()
		{
			InitializeComponent();
			tbRepTravail.Text = Settings.Default.RepertoireTravail;
			tbRepSauvegarde.Text = Settings.Default.RepertoireSauvegarde;
		}

		private void btParcourirTravail_Click(object sender, EventArgs e)
		{
			ChoisirRepertoire(tbRepTravail);
		}

		private void btParcourirSauvegarde_Click(object sender, EventArgs e)
		{
			ChoisirRepertoire(tbRepSauvegarde);
		}

		/// <summary>
		/// Shared by both browse buttons. A cancelled dialog leaves the text unchanged.
		/// </summary>
		private void ChoisirRepertoire(TextBox tbRepertoire)
		{
			using (FolderBrowserDialog fbdDialog = new FolderBrowserDialog())
			{
				fbdDialog.SelectedPath = tbRepertoire.Text;
				if (fbdDialog.ShowDialog(this) == DialogResult.OK)
					tbRepertoire.Text = fbdDialog.SelectedPath;
			}
		}

		private void btValider_Click(object sender, EventArgs e)
		{
			// The || stops at the first failure, so the backup folder is checked only once the
			// working one passes, and at most one warning shows.
			if (!RepertoireValide(tbRepTravail, "de travail") || !RepertoireValide(tbRepSauvegarde, "de sauvegarde"))
				return;
			Settings.Default.RepertoireTravail = tbRepTravail.Text.Trim();
			Settings.Default.RepertoireSauvegarde = tbRepSauvegarde.Text.Trim();
			Settings.Default.Save();
			Close();
		}

		private bool RepertoireValide(TextBox tbRepertoire, string sLibelle)
		{
			string sRepertoire = tbRepertoire.Text.Trim();
			if (sRepertoire != String.Empty && Directory.Exists(sRepertoire))
				return true;
			// Text that trims to empty, such as three spaces, gets the not-filled message.
			// Otherwise the message names the path that does not exist.
			MessageBox.Show(this, (sRepertoire == String.Empty ? "Le répertoire " + sLibelle + " n'est pas renseigné."
				: "Le répertoire " + sLibelle + " " + sRepertoire + " n'existe pas."),
				"Paramétrage des répertoires", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			tbRepertoire.Focus();
			return false;
		}

		private void btAnnuler_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
