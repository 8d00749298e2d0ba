// Stand-in for System.Data.OleDb.OleDbCommand with the Jet provider (Microsoft.Jet.OLEDB.4.0), which
// Mono does not implement. The statement runs on SQLite (Mono.Data.Sqlite) exactly as given; the Jet
// forms SQLite lacks are put in its terms here:
//  - DELETE * FROM t                        -> DELETE FROM t
//  - CREATE INDEX i ON t(...)               -> the index is named [t.i] (Jet names an index within its
//                                              table, SQLite within the database)
//  - SELECT * INTO t FROM [Text;DATABASE=d].[f#txt]  -> Jet's Text driver: imports the fixed-width
//                                              file d\f.txt described by its section of d\schema.ini
//  - a name Jet cannot resolve is a parameter for Jet: with no value given the statement fails
//    with Jet's message.
// "?" positional parameters, TRIM, Is Null, [names] and derived tables without alias are SQLite's too.
// A DROP TABLE of a missing table fails, as with Jet.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	internal class OleDbCommand : IDisposable
	{
		private OleDbParameterCollection Params = new OleDbParameterCollection();

		public OleDbCommand()
		{ }

		public OleDbCommand(string sRequete, OleDbConnection MaCnx)
		{
			CommandText = sRequete;
			Connection = MaCnx;
		}

		public string CommandText { get; set; }

		public OleDbConnection Connection { get; set; }

		public OleDbParameterCollection Parameters
		{
			get { return Params; }
		}

		public int ExecuteNonQuery()
		{
			Match mTexte = Regex.Match(CommandText, @"^\s*SELECT\s+\*\s+INTO\s+\[?(\w+)\]?\s+FROM\s+\[Text;[^\]]*DATABASE=([^;\]]+)[^\]]*\]\.\[([^\]]+)\]\s*$", RegexOptions.IgnoreCase);

			try
			{
				if (mTexte.Success)
				{
					return ImporterTexte(mTexte.Groups[1].Value, mTexte.Groups[2].Value, mTexte.Groups[3].Value.Replace('#', '.'));
				}

				using (SqliteCommand MaReq = Preparer())
				{
					return MaReq.ExecuteNonQuery();
				}
			}
			catch (SqliteException ex)
			{
				throw Erreur(ex);
			}
		}

		public OleDbDataReader ExecuteReader()
		{
			DataTable dtRes = new DataTable();
			Remplir(dtRes);
			return new OleDbDataReader(dtRes);
		}

		public void Dispose()
		{ }

		internal int Remplir(DataTable dtRes)
		{
			try
			{
				using (SqliteCommand MaReq = Preparer())
				using (SqliteDataReader ResReq = MaReq.ExecuteReader())
				{
					object[] tValeurs = new object[ResReq.FieldCount];

					for (int i = 0; i < ResReq.FieldCount; i++)
					{
						dtRes.Columns.Add(ResReq.GetName(i), ResReq.GetFieldType(i));
					}
					while (ResReq.Read())
					{
						ResReq.GetValues(tValeurs);
						dtRes.Rows.Add(tValeurs);
					}
				}
			}
			catch (SqliteException ex)
			{
				throw Erreur(ex);
			}
			return dtRes.Rows.Count;
		}

		private SqliteCommand Preparer()
		{
			string sRequete = Regex.Replace(CommandText, @"^\s*DELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
			sRequete = Regex.Replace(sRequete, @"^\s*CREATE\s+INDEX\s+(\w+)\s+ON\s+(\w+)", "CREATE INDEX [$2.$1] ON $2", RegexOptions.IgnoreCase);

			SqliteCommand MaReq = new SqliteCommand(sRequete, Connection.Cnx);
			foreach (object oValeur in Params.Valeurs)
			{
				MaReq.Parameters.Add(new SqliteParameter { Value = oValeur });
			}
			return MaReq;
		}

		// Jet's Text driver: creates the table from the file's section of schema.ini
		// (ColN=NAME Type Width n) and loads the fixed-width lines into it.
		private int ImporterTexte(string sTable, string sDossier, string sFichier)
		{
			List<string> lColonnes = new List<string>();
			List<int> lLargeurs = new List<int>();
			bool bSection = false;
			int iNbLignes = 0;

			foreach (string sLigne in File.ReadAllLines(Path.Combine(sDossier, "schema.ini"), Encoding.Default))
			{
				Match mCol = Regex.Match(sLigne.Trim(), @"^Col\d+\s*=\s*(\S+)\s+(\S+)\s+Width\s+(\d+)$", RegexOptions.IgnoreCase);

				if (sLigne.Trim().StartsWith("["))
				{
					bSection = sLigne.Trim().Equals("[" + sFichier + "]", StringComparison.OrdinalIgnoreCase);
				}
				else if (bSection && mCol.Success)
				{
					// Jet compares text without regard to case.
					bool bTexte = mCol.Groups[2].Value.Equals("Text", StringComparison.OrdinalIgnoreCase);
					lColonnes.Add("[" + mCol.Groups[1].Value + "] " + mCol.Groups[2].Value + (bTexte ? "(" + mCol.Groups[3].Value + ") COLLATE NOCASE" : ""));
					lLargeurs.Add(int.Parse(mCol.Groups[3].Value));
				}
			}

			using (SqliteTransaction MaTrans = Connection.Cnx.BeginTransaction())
			{
				using (SqliteCommand MaReq = new SqliteCommand("CREATE TABLE [" + sTable + "] (" + string.Join(", ", lColonnes) + ")", Connection.Cnx, MaTrans))
				{
					MaReq.ExecuteNonQuery();
				}
				using (SqliteCommand MaReq = new SqliteCommand("INSERT INTO [" + sTable + "] VALUES (" + string.Join(", ", Enumerable.Repeat("?", lLargeurs.Count)) + ")", Connection.Cnx, MaTrans))
				{
					foreach (int iLargeur in lLargeurs)
					{
						MaReq.Parameters.Add(new SqliteParameter());
					}
					foreach (string sLigne in File.ReadLines(Path.Combine(sDossier, sFichier), Encoding.Default))
					{
						int iPos = 0;

						if (sLigne.Length == 0)
						{
							continue;
						}
						for (int i = 0; i < lLargeurs.Count; i++)
						{
							// Jet trims each field and stores a blank one (or one past the end of a
							// short line) as Null.
							string sValeur = iPos < sLigne.Length ? sLigne.Substring(iPos, Math.Min(lLargeurs[i], sLigne.Length - iPos)).Trim() : string.Empty;
							MaReq.Parameters[i].Value = sValeur.Length == 0 ? (object)DBNull.Value : sValeur;
							iPos += lLargeurs[i];
						}
						iNbLignes += MaReq.ExecuteNonQuery();
					}
				}
				MaTrans.Commit();
			}
			return iNbLignes;
		}

		private static OleDbException Erreur(SqliteException ex)
		{
			return new OleDbException(ex.Message.Contains("no such column") ? "No value given for one or more required parameters." : ex.Message, ex);
		}
	}

	// Stand-in for System.Data.OleDb.OleDbException: the error of a statement.
	internal class OleDbException : DbException
	{
		internal OleDbException(string sMessage, Exception exInterne) : base(sMessage, exInterne)
		{ }
	}
}
