using System;
using System.IO;
using System.IO.Compression;

using Quatevia.Commun.ParametrageRepertoire.Properties;

namespace Quatevia.Commun.ParametrageRepertoire
{
	/// <summary>
	/// Copie de répertoires et export / import du profil de l'utilisateur.
	/// Le profil est le user.config de l'application (les paramètres de toutes ses classes
	/// Settings, dont celle-ci) et le fichier &lt;RepertoireTravail&gt;\&lt;nom_appli&gt;.ini.
	/// Le user.config se trouve sous LocalApplicationData\&lt;société&gt;\&lt;appli&gt;... :
	/// &lt;appli&gt;.exe_Url_&lt;hash&gt;\&lt;version&gt;\user.config sous Windows,
	/// &lt;appli&gt;.exe_Url_&lt;hash&gt;\user.config sous Mono. Dans l'archive, ses entrées sont
	/// relatives au dossier de la société, que l'import reçoit en paramètre.
	/// </summary>
	public static class ParamRepertoire
	{
		private const string FIC_CONFIG = "user.config";

		/// <summary>
		/// Copie les fichiers de sRepSource dans sRepCible, sous-répertoires compris (écrase).
		/// </summary>
		public static void CopierVersRepertoire(string sRepSource, string sRepCible)
		{
			Directory.CreateDirectory(sRepCible);
			foreach (string sFichier in Directory.GetFiles(sRepSource))
				File.Copy(sFichier, Path.Combine(sRepCible, Path.GetFileName(sFichier)), true);
			foreach (string sRep in Directory.GetDirectories(sRepSource))
				CopierVersRepertoire(sRep, Path.Combine(sRepCible, Path.GetFileName(sRep)));
		}

		/// <summary>
		/// Ecrit le profil de l'application sNomAppli dans l'archive sFichierZip (remplacée).
		/// Les répertoires en cours sont d'abord enregistrés : le répertoire de travail de repli
		/// que l'application choisit sans l'enregistrer fait ainsi partie du profil.
		/// </summary>
		public static bool ExporterParametre(string sNomAppli, string sFichierZip)
		{
			try
			{
				Settings.Default.Save();
				if (File.Exists(sFichierZip))
					File.Delete(sFichierZip);
				using (ZipArchive oZip = ZipFile.Open(sFichierZip, ZipArchiveMode.Create))
				{
					foreach (string sRepSociete in Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
					{
						string[] tRepAppli;
						try { tRepAppli = Directory.GetDirectories(sRepSociete, sNomAppli + "*"); }
						catch (UnauthorizedAccessException) { continue; }		// dossier d'un autre logiciel
						foreach (string sRepAppli in tRepAppli)
							foreach (string sFichier in Directory.GetFiles(sRepAppli, FIC_CONFIG, SearchOption.AllDirectories))
								oZip.CreateEntryFromFile(sFichier, sFichier.Substring(sRepSociete.Length + 1).Replace('\\', '/'));
					}

					string sFicIni = Path.Combine(Settings.Default.RepertoireTravail, sNomAppli.ToLower() + ".ini");
					if (File.Exists(sFicIni))
						oZip.CreateEntryFromFile(sFicIni, Path.GetFileName(sFicIni));
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Restaure le profil de l'archive sFichierZip : les user.config sous sRepProfil (le
		/// dossier de la société), puis le .ini dans le RepertoireTravail du profil restauré.
		/// Faux si l'archive est illisible ou ne contient aucun user.config.
		/// </summary>
		public static bool ImporterParametre(string sFichierZip, string sRepProfil)
		{
			bool bProfil = false;
			try
			{
				using (ZipArchive oZip = ZipFile.OpenRead(sFichierZip))
				{
					foreach (ZipArchiveEntry oEntree in oZip.Entries)
					{
						if (oEntree.Name != FIC_CONFIG)
							continue;
						string sCible = Path.Combine(sRepProfil, oEntree.FullName);
						Directory.CreateDirectory(Path.GetDirectoryName(sCible));
						oEntree.ExtractToFile(sCible, true);
						bProfil = true;
					}

					Settings.Default.Reload();
					foreach (ZipArchiveEntry oEntree in oZip.Entries)
					{
						if (oEntree.FullName != oEntree.Name || !oEntree.Name.EndsWith(".ini"))
							continue;
						Directory.CreateDirectory(Settings.Default.RepertoireTravail);
						oEntree.ExtractToFile(Path.Combine(Settings.Default.RepertoireTravail, oEntree.Name), true);
					}
				}
				return bProfil;
			}
			catch
			{
				return false;
			}
		}
	}
}
