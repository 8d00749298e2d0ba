using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace QUATEVIA.API.PP.COMMUN.MAGIC
{
	/// <summary>
	/// Numéro anonyme du patient (ANO-HOSP) calculé à partir de la chaîne VIDHOSP.
	/// Entrée (42 car.) : N° sécurité sociale (13) + date de naissance JJMMAAAA (8) + sexe (1)
	/// + N° administratif (20).
	/// Sortie (45 car.) : version (4) + codes retour NIR, date, sexe, N° administratif (4 x 1,
	/// '0' = correct) + numéro anonyme (17) + N° administratif (20).
	/// Le numéro anonyme est un hachage irréversible (SHA-256) du NIR, de la date de naissance et
	/// du sexe : un même patient donne toujours le même numéro. Si l'une de ces trois variables
	/// est erronée, il vaut "XXXXXXXXXXXXXXXXX" (patient non chaînable).
	/// </summary>
	public class Magic
	{
		private const string VERSION = "0001";
		private const int LG_VIDHOSP = 42;
		private const int LG_NUMANO = 17;

		private string _sVidHosp = string.Empty;
		private string _sAnoHosp = string.Empty;

		public Magic()
		{
		}

		public string VidHosp
		{
			set { _sVidHosp = value; }
		}

		public string AnoHosp
		{
			get { return _sAnoHosp; }
		}

		/// <summary>
		/// Vérifie la longueur de la chaîne VIDHOSP et efface le résultat précédent.
		/// </summary>
		public void Init()
		{
			if (_sVidHosp == null || _sVidHosp.Length != LG_VIDHOSP)
				throw new ArgumentException("MAGIC : la chaîne VIDHOSP doit compter " + LG_VIDHOSP + " caractères");
			_sAnoHosp = string.Empty;
		}

		public void Process()
		{
			string sNir   = _sVidHosp.Substring(0, 13);
			string sDate  = _sVidHosp.Substring(13, 8);
			string sSexe  = _sVidHosp.Substring(21, 1);
			string sAdmin = _sVidHosp.Substring(22, 20);

			char cNir   = CtlNir(sNir);
			char cDate  = CtlDateNaissance(sDate);
			char cSexe  = (sSexe == "X") ? '1' : (sSexe == "1" || sSexe == "2") ? '0' : '2';
			// L'appelant met vingt zéros quand le N° administratif est absent.
			char cAdmin = (sAdmin.Trim('0', ' ') == string.Empty) ? '1' : '0';

			string sNumAno = new string('X', LG_NUMANO);
			if (cNir == '0' && cDate == '0' && cSexe == '0')
			{
				using (SHA256 oSha = SHA256.Create())
				{
					StringBuilder sbHache = new StringBuilder(64);
					foreach (byte bOctet in oSha.ComputeHash(Encoding.ASCII.GetBytes(sNir + sDate + sSexe)))
						sbHache.Append(bOctet.ToString("X2"));
					sNumAno = sbHache.ToString(0, LG_NUMANO);
				}
			}
			_sAnoHosp = VERSION + cNir + cDate + cSexe + cAdmin + sNumAno + sAdmin;
		}

		/// <summary>
		/// 1 longueur différente de 13, 2 valeur manquante, 3 caractères non numériques,
		/// 4 ne commence pas par 1, 2, 5, 6, 7 ou 8.
		/// </summary>
		private static char CtlNir(string sNir)
		{
			if (sNir.Trim().Length != 13) return '1';
			if (sNir == "XXXXXXXXXXXXX") return '2';
			if (!EstNumerique(sNir)) return '3';
			if ("125678".IndexOf(sNir[0]) < 0) return '4';
			return '0';
		}

		/// <summary>
		/// 1 longueur différente de 8, 2 valeur manquante, 3 caractères non numériques,
		/// 4 date JJMMAAAA impossible.
		/// </summary>
		private static char CtlDateNaissance(string sDate)
		{
			DateTime dtNaissance;
			if (sDate.Trim().Length != 8) return '1';
			if (sDate == "XXXXXXXX") return '2';
			if (!EstNumerique(sDate)) return '3';
			if (!DateTime.TryParseExact(sDate, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNaissance)) return '4';
			return '0';
		}

		private static bool EstNumerique(string s)
		{
			foreach (char c in s)
				if (c < '0' || c > '9') return false;
			return true;
		}
	}
}
