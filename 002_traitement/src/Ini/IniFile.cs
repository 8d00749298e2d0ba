/*
 * Reads and writes single INI values through the Windows kernel32 profile-string functions,
 * against the file path given at construction; OGestionInterface uses it for its Param section.
 */
using System.Runtime.InteropServices;
using System.Text;
namespace Ini
{
	public class IniFile
	{
		public string path;
		[DllImport("kernel32")]
		private static extern long WritePrivateProfileString (string section, string key, string val, string filePath);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString (string section, string key, string def, StringBuilder retVal, int size, string filePath);
		public IniFile (string INIPath)
		{
			path = INIPath;
		}
		public void IniWriteValue (string Section, string Key, string Value)
		{
			WritePrivateProfileString (Section, Key, Value, path);
		}

		public string IniReadValue (string Section, string Key)
		{
			StringBuilder temp = new StringBuilder (255);
			// A missing key yields the empty default, and longer values are cut to fit the
			// 255-character buffer.
			GetPrivateProfileString (Section, Key, "", temp, 255, path);
			return temp.ToString ();
		}
	}
}
