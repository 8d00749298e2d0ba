using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilPOP
{
	/// <summary>
	/// Signature d'un ensemble de fichiers : MD5 (hexadécimal minuscule) du contenu des fichiers
	/// mis bout à bout dans l'ordre donné, soit `cat f1 f2 ... | md5sum`.
	/// </summary>
	public static class ControlIntegrite
	{
		public static string CalculVersion(params string[] tFichiers)
		{
			byte[] tTampon = new byte[65536];
			int iLus;
			using (MD5 oMD5 = MD5.Create())
			{
				foreach (string sFichier in tFichiers)
				{
					// Un fichier absent lève FileNotFoundException : l'installation est incomplète.
					using (FileStream fsFichier = File.OpenRead(sFichier))
					{
						while ((iLus = fsFichier.Read(tTampon, 0, tTampon.Length)) > 0)
							oMD5.TransformBlock(tTampon, 0, iLus, null, 0);
					}
				}
				oMD5.TransformFinalBlock(tTampon, 0, 0);

				StringBuilder sbSignature = new StringBuilder(32);
				foreach (byte bOctet in oMD5.Hash)
					sbSignature.Append(bOctet.ToString("x2"));
				return sbSignature.ToString();
			}
		}
	}
}
