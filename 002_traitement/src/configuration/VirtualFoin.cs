/*
 * Writes a disk image held in the program's resources into a per-user application data folder and
 * maps that folder as drive A: through commun.subst. The constructor creates the folder and writes
 * the image. MountDiskFoin rewrites the image before mounting, and UnMountDiskFoin deletes it even
 * when unmounting throws.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;


namespace configuration
{
	public class VirtualFoin
	{
		private string fichierimage,
			repfoin;
		public VirtualFoin ()
		{
			try
			{
				//Récupère le répertoire de l'utilisateur actif
				repfoin = Environment.GetFolderPath (
					Environment.SpecialFolder.ApplicationData) + @"\QUATEVIA\AGRAF_SSR\foin";
				if (!Directory.Exists (repfoin))
					Directory.CreateDirectory (repfoin);
				
				fichierimage = repfoin + @"\IMAGE";
				CreaFichImage ();
			}
			catch
			{
				throw;
			}
		}

		public static Byte[] GetResource(string resourceName)
		{
			Assembly a = Assembly.GetExecutingAssembly ();

			BinaryReader br = null;
			try
			{
				br = new BinaryReader (a.GetManifestResourceStream(resourceName), System.Text.Encoding.Default);

				// Reads at most the first 5000 bytes of the named resource; anything longer is cut
				// off.
				return br.ReadBytes(5000);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (br != null)
					br.Close();
			}
		}

		private void CreaFichImage ()
		{
			FileStream fs = null;
			BinaryWriter bw = null;
			try
			{
				// FileMode.Create replaces any image file already in the folder.
				fs = new FileStream (fichierimage, FileMode.Create);
				bw = new BinaryWriter (fs, System.Text.Encoding.Default);
				//Dans une resource du programme est encodée l'image du fichier vfd
				bw.Write (AGRAF_SSR.Properties.Resources.Image);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (fs != null)
				fs.Close ();
				if (bw != null)
					bw.Close ();
			}
		}

		public bool MountDiskFoin ()
		{
			try
			{
				CreaFichImage ();
				return commun.subst.Mount ("A:", repfoin);
			}
			catch
			{
				throw;
			}
		}
		public void UnMountDiskFoin ()
		{
			try
			{
				try
				{
					commun.subst.Unmount ("A:", repfoin);
				}
				catch
				{
					throw;
				}
			}
			finally
			{
				File.Delete (fichierimage);
			}
		}
	}
}
