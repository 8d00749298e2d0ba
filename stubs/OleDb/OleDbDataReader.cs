// Stand-in for System.Data.OleDb.OleDbDataReader (Jet provider, not implemented by Mono).
// The rows are read in full when the command runs, so that the database is free again while the
// caller goes through them (the code deletes rows through another connection meanwhile).
namespace System.Data.OleDb
{
	internal class OleDbDataReader
	{
		private DataTable dtLignes;
		private int iLigne = -1;

		internal OleDbDataReader(DataTable dtRes)
		{
			dtLignes = dtRes;
		}

		public object this[string sColonne]
		{
			get { return dtLignes.Rows[iLigne][sColonne]; }
		}

		public bool Read()
		{
			iLigne++;
			return iLigne < dtLignes.Rows.Count;
		}

		public void Close()
		{
			iLigne = dtLignes.Rows.Count;
		}
	}
}
