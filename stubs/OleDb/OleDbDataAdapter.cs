// Stand-in for System.Data.OleDb.OleDbDataAdapter (Jet provider, not implemented by Mono):
// Fill loads the rows of a query into a DataTable.
namespace System.Data.OleDb
{
	internal class OleDbDataAdapter : IDisposable
	{
		private OleDbCommand MaReqSql;

		public OleDbDataAdapter(string sRequete, OleDbConnection MaCnx)
		{
			MaReqSql = new OleDbCommand(sRequete, MaCnx);
		}

		public int Fill(DataTable dtRes)
		{
			return MaReqSql.Remplir(dtRes);
		}

		public void Dispose()
		{
			MaReqSql.Dispose();
		}
	}
}
