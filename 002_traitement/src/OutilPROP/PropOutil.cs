using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OutilPROP
{
	/// <summary>
	/// Signatures MD5 (hexadécimal minuscule) des fichiers de la sauvegarde.
	/// </summary>
	public class PropOutil
	{
		/// <summary>
		/// Signature du contenu d'un fichier. Un fichier absent (.med.ori.txt quand il n'y a pas
		/// de fichier MED) a la signature d'un contenu vide, d41d8cd98f00b204e9800998ecf8427e.
		/// </summary>
		public string CalculSignatureInFile(string sFichier)
		{
			if (!File.Exists(sFichier))
				return CalculSignatureInFile(String.Empty, true);
			return UtilPOP.ControlIntegrite.CalculVersion(sFichier);
		}

		/// <summary>
		/// bTexte vrai : signature de la chaîne sTexte elle-même, sinon du fichier qu'elle nomme.
		/// </summary>
		public string CalculSignatureInFile(string sTexte, bool bTexte)
		{
			if (!bTexte)
				return CalculSignatureInFile(sTexte);
			using (MD5 oMD5 = MD5.Create())
			{
				StringBuilder sbSignature = new StringBuilder(32);
				foreach (byte bOctet in oMD5.ComputeHash(Encoding.Default.GetBytes(sTexte)))
					sbSignature.Append(bOctet.ToString("x2"));
				return sbSignature.ToString();
			}
		}
	}
}
