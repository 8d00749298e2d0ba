using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace QUATEVIA.API.PP.UTILS.BD
{
	/// <summary>
	/// Access to the application's Access database through OLE DB (Jet), from its connection string.
	/// Each call opens its own connection and closes it.
	/// </summary>
	public class BDLib
	{
		private string sConnexion = string.Empty;

		public BDLib(string sChaineConnexion)
		{
			sConnexion = sChaineConnexion;
		}

		/// <summary>
		/// Runs one action statement and returns the number of rows it touched. A DROP TABLE that
		/// fails (the table does not exist yet) is let pass and returns -1; any other failure is thrown.
		/// </summary>
		public int doREQ_ACT(string sRequete)
		{
			OleDbConnection MaCnx = new OleDbConnection(sConnexion);
			OleDbCommand MaReqSql = new OleDbCommand(sRequete, MaCnx);

			try
			{
				MaCnx.Open();
				return MaReqSql.ExecuteNonQuery();
			}
			catch
			{
				if (sRequete.TrimStart().StartsWith("DROP TABLE", StringComparison.OrdinalIgnoreCase))
				{
					return -1;
				}
				throw;
			}
			finally
			{
				MaReqSql.Dispose();
				MaCnx.Dispose();
			}
		}

		/// <summary>
		/// Runs a query and returns its rows in a DataTable named sNomTable.
		/// </summary>
		public DataTable doREQ_SEL_DT(string sRequete, string sNomTable)
		{
			DataTable dtRes = new DataTable(sNomTable);
			OleDbConnection MaCnx = new OleDbConnection(sConnexion);
			OleDbDataAdapter MonAdapt = new OleDbDataAdapter(sRequete, MaCnx);

			try
			{
				MaCnx.Open();
				MonAdapt.Fill(dtRes);
			}
			finally
			{
				MonAdapt.Dispose();
				MaCnx.Dispose();
			}
			return dtRes;
		}

		/// <summary>
		/// Imports a text file into the new table sTable through Jet's Text driver, which reads the
		/// file's layout from the section [file name] of the schema.ini beside it. iType 1 = text
		/// file (the only type). Jet writes the dots of the file name as '#'.
		/// </summary>
		public int ImporterFichier(string sFichier, string sTable, int iType)
		{
			FileInfo OFichier = new FileInfo(sFichier);

			return doREQ_ACT("SELECT * INTO [" + sTable + "] FROM [Text;DATABASE=" + OFichier.DirectoryName + "].[" + OFichier.Name.Replace('.', '#') + "]");
		}
	}
}
