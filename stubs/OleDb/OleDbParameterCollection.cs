// Stand-in for System.Data.OleDb.OleDbParameterCollection (Jet provider, not implemented by Mono).
// OLE DB parameters are positional: each value goes to the next "?" of the statement, the name is
// not used.
using System.Collections.Generic;

namespace System.Data.OleDb
{
	internal class OleDbParameterCollection
	{
		internal List<object> Valeurs = new List<object>();

		public void AddWithValue(string sNom, object oValeur)
		{
			Valeurs.Add(oValeur);
		}
	}
}
