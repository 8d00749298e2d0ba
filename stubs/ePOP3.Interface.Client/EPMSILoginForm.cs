// Remplaçant de Quatevia.ePOP3.Interface.Client.EPMSILoginForm (identification e-PMSI).
// Boîte modale qui demande un utilisateur et un mot de passe ; refuse une saisie vide ;
// Annuler lève une exception (l'envoi n'a pas lieu). Rien n'est vérifié auprès d'un serveur.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quatevia.ePOP3.Interface.Client
{
    public class EPMSILoginForm : Form
    {
        private TextBox ztUser = new TextBox();
        private TextBox ztPassword = new TextBox();

        private EPMSILoginForm()
        {
            Text = "Identification e-PMSI";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 110);
            ztPassword.UseSystemPasswordChar = true;
            Button btOk = new Button { Text = "OK", Location = new Point(130, 75), Width = 75 };
            Button btAnnuler = new Button { Text = "Annuler", Location = new Point(215, 75), Width = 75, DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            Controls.Add(new Label { Text = "Utilisateur", Location = new Point(10, 13), Width = 90 });
            Controls.Add(new Label { Text = "Mot de passe", Location = new Point(10, 43), Width = 90 });
            ztUser.SetBounds(105, 10, 185, 20);
            ztPassword.SetBounds(105, 40, 185, 20);
            Controls.AddRange(new Control[] { ztUser, ztPassword, btOk, btAnnuler });
            AcceptButton = btOk;
            CancelButton = btAnnuler;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (ztUser.Text.Length == 0 || ztPassword.Text.Length == 0)
            {
                MessageBox.Show(this, "Saisissez l'utilisateur et le mot de passe", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        public static void Identify(out string sUser, out string sPassword)
        {
            using (EPMSILoginForm oForm = new EPMSILoginForm())
            {
                if (oForm.ShowDialog() != DialogResult.OK)
                {
                    throw new OperationCanceledException("Identification annulée");
                }
                sUser = oForm.ztUser.Text;
                sPassword = oForm.ztPassword.Text;
            }
        }
    }
}
