using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ControlFiness
{
	/// <summary>
	/// Colonnes de recherche du référentiel FINESS ; la valeur est le rang de la colonne.
	/// </summary>
	public enum NomColonne
	{
		Finess_PMSI = 0
	}

	/// <summary>
	/// Une ligne du référentiel FINESS : établissement géographique d'un FINESS PMSI, avec son
	/// autorisation SSR ("O" / "N") et l'année de validité ("9999" : toutes les années).
	/// </summary>
	public class CtrlFiness
	{
		public string Finess { get; set; }
		public string NoFinessEta { get; set; }
		public string RaiSocEt { get; set; }
		public string Ssr { get; set; }
		public string Annee { get; set; }
	}

	/// <summary>
	/// Lecture du référentiel sys\ref\finess.ref : une ligne d'en-tête
	/// "Finess_PMSI;NoFinessEta;RaiSocEt;Ssr;Annee" puis une ligne par établissement géographique,
	/// champs séparés par ';'.
	/// </summary>
	public class CtrlFinessSrv
	{
		private string _sFichier;

		public CtrlFinessSrv(string sFichier)
		{
			_sFichier = sFichier;
		}

		/// <summary>
		/// Lignes dont la colonne eColonne vaut sValeur. Le fichier absent lève une exception.
		/// </summary>
		public IEnumerable<CtrlFiness> RechListFinessParCol(NomColonne eColonne, string sValeur)
		{
			List<CtrlFiness> lstFiness = new List<CtrlFiness>();
			using (StreamReader srRef = new StreamReader(_sFichier, Encoding.Default))
			{
				string sLigne = srRef.ReadLine();		// en-tête
				while ((sLigne = srRef.ReadLine()) != null)
				{
					string[] tChamps = sLigne.Split(';');
					if (tChamps.Length < 5 || tChamps[(int)eColonne].Trim() != sValeur)
						continue;
					lstFiness.Add(new CtrlFiness()
					{
						Finess = tChamps[0].Trim(),
						NoFinessEta = tChamps[1].Trim(),
						RaiSocEt = tChamps[2].Trim(),
						Ssr = tChamps[3].Trim(),
						Annee = tChamps[4].Trim()
					});
				}
			}
			return lstFiness;
		}
	}
}
