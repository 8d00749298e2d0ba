// Stand-in for System.Data.OleDb.OleDbConnection with the Jet provider
// ("Provider = Microsoft.Jet.OLEDB.4.0;Data Source=<file>.mdb"), which Mono does not implement.
// The .mdb named by Data Source is opened as an SQLite database through Mono's Mono.Data.Sqlite.
// Only the members the code calls; compiled as source into each assembly that uses OleDb.
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal class OleDbConnection : IDisposable
	{
		internal SqliteConnection Cnx;

		public OleDbConnection(string sChaine)
		{
			string sBase = string.Empty;

			foreach (string sPartie in sChaine.Split(';'))
			{
				string[] tCle = sPartie.Split(new char[] { '=' }, 2);
				if (tCle.Length == 2 && tCle[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
				{
					sBase = tCle[1].Trim();
				}
			}

			// SQLite is native code, out of reach of MONO_IOMAP: the path gets the local separator here.
			// Jet does not create a missing .mdb, hence FailIfMissing.
			Cnx = new SqliteConnection("Data Source=" + sBase.Replace('\\', Path.DirectorySeparatorChar) + ";FailIfMissing=True");
		}

		public void Open()
		{
			Cnx.Open();
		}

		public void Dispose()
		{
			Cnx.Dispose();
		}
	}
}
