/*
 * Fills the year and period combo boxes and reads back the user's choice. It takes the reference
 * year, period length and background colour from appSettings, and other parameters from the Param
 * section of the INI file named by OConfCurr. CreaAnnee has to fill the year box before
 * CreaPeriode runs, because the period dates come from the selected year. RenvoiPer decodes a
 * label with the same period length that was used to build it.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using System.Drawing;

namespace configuration
{
	public class OGestionInterface
	{
		OConfig	ConfCurr;
		#region Variables
		Ini.IniFile OIni;
		#endregion
		public OGestionInterface()
		{}

		#region Accesseur
		public OConfig OConfCurr {get {return ConfCurr;} set {ConfCurr=value;}}
		#endregion
		public void CreaPeriode (ComboBox OPeriode, ComboBox OAnnee)
		{
			string sPeriode=String.Empty;
			string sL=String.Empty;
			DateTime dt4J,dt4JF,dtTmp;
			int iPeriode=0;
			
			
			try
			{
				// A period length other than 6, 3, 2 or 1 months, or a missing setting, falls back
				// to monthly.
				sPeriode = RenvoiPeriode();
				if (sPeriode!="6" && sPeriode!="3" && sPeriode!="2" && sPeriode!="1")
					sPeriode = "1";
				
				sL="M";
				iPeriode = Convert.ToInt32(sPeriode);
				
				// For 2024, 4 January is a Thursday and the Sunday before it is 31 December 2023,
				// so the start is Monday 1 January.
				dt4J = RenvDimPrecSemDu4 (new DateTime (Convert.ToInt32(RenvoiAnnee(OAnnee)),1,4))
					.AddDays(1); //+1 pour commencer au semaine
				dtTmp = new DateTime (Convert.ToInt32(RenvoiAnnee(OAnnee)),1,4).AddMonths(iPeriode);
				// This is the end of the first period: monthly in 2024, 4 February is itself a
				// Sunday, so the helper steps back to 28 January.
				dt4JF = RenvDimPrecSemDu4 (dtTmp);
				
				for (int i = 0; i < configuration.format.OFmtInterface.Mois.Length ; i+=iPeriode)
				{
					OPeriode.Items.Add (
						"du " + dt4J.Day + " " + configuration.format.OFmtInterface.Mois[dt4J.Month-1] + 
						" au " + dt4JF.Day + " " + configuration.format.OFmtInterface.Mois[dt4JF.Month-1] +
						" (" + sL + Convert.ToString(i + iPeriode) + ")");
					dtTmp = dtTmp.AddMonths(iPeriode);
					dt4JF = RenvDimPrecSemDu4 (dtTmp);
				}
				OPeriode.Items.Add ("Période de test (" + sL + "0)");
			}
			catch (System.Exception ex)
			{
				throw new commun.OException ("Initialisation des périodes de traitement interrompue" + Environment.NewLine + ex.Message , ex.InnerException);
			}
		}
		
		public void RefreshCbTrim (ComboBox OPeriode, ComboBox OAnnee)
		{
			OPeriode.Items.Clear();
			OPeriode.Refresh ();
			CreaPeriode (OPeriode, OAnnee);
		}
		//Renvoie le dimanche précédant la date
public DateTime RenvDimPrecSemDu4 (DateTime dt4DuMois)
{
	//On remonte jusqu'au dimanche précédent dans les jours (le 4 janv par ex)
	do
	{
		// The date steps back before the test, so a date that is already a Sunday yields the
		// Sunday one week earlier.
		dt4DuMois = dt4DuMois.AddDays(-1);
	}while (dt4DuMois.DayOfWeek != DayOfWeek.Sunday);
	return (dt4DuMois);		
}

		public void CreaAnnee (ComboBox OAnnee)
		{
			int iAnEnours=0;
			
			try
			{
				// Lists each year from the annee_ref setting up to the year after the current one;
				// a non-numeric setting throws and the error is rewrapped.
				iAnEnours=Convert.ToInt32(RenvoiAnnee());
				for (int i=iAnEnours; i <= DateTime.Now.Year + 1; i++)
				{
					OAnnee.Items.Add (i.ToString());							
				}
			}
			catch (System.Exception ex)
			{
				throw new commun.OException ("Initialisation de l'année de traitement interrompue" + Environment.NewLine + ex.Message , ex.InnerException);
			}

		}
		
		private string RenvoiPeriode()
		{
			return RecupVariableSetting ("periode");
		}

		private string RenvoiAnnee ()
		{
			return RecupVariableSetting ("annee_ref");
		}
		
		public string RenvoiAnnee (ComboBox OAnnee)
		{
			return RenvCbSelectedValue (OAnnee);
		}

		/// <summary>
		/// Returns the number in the chosen label's suffix: list position plus one, times the
		/// period length, so with period 3 the second item gives 6. Text that matches an item wins
		/// over SelectedIndex, and a selected last item, the test period, gives 0.
		/// </summary>
		public string RenvoiPer (ComboBox OPeriode)
		{
			string sPer = OPeriode.Text;
			string sPeriode = RenvoiPeriode();
			int iPer ;
			// Same fallback to monthly as CreaPeriode, which built the list.
			if (sPeriode!="6" && sPeriode!="3" && sPeriode!="2" && sPeriode!="1")
				sPeriode = "1";
			if (sPer.Trim()!=String.Empty && OPeriode.Items.Contains (sPer))
				iPer = (OPeriode.Items.IndexOf (sPer) + 1) * Convert.ToInt32 (sPeriode);
			else
				iPer = (OPeriode.SelectedIndex + 1) * Convert.ToInt32 (sPeriode);
			
			if (iPer < 0)
				iPer = 1;
			if (OPeriode.SelectedIndex == OPeriode.Items.Count - 1)
				iPer = 0;
			
			return (iPer).ToString();
		}

		public string RenvoiPerLib (ComboBox OPeriode)
		{
			return RenvCbSelectedValue (OPeriode);
		}
	
		/// <summary>
		/// OConfCurr must be set before the first INI access, because the reader is built lazily
		/// from its file path.
		/// </summary>
		public string RenvoiVariableIni (string sParametre)
		{
			if (OIni==null)
			{
				OIni = new  Ini.IniFile (ConfCurr.sFicIni);
			}
			return OIni.IniReadValue ("Param", sParametre);
		}

		public void EcritVariableIni (string sParametre, string sValeur)
		{
			if (OIni==null)
			{
				OIni = new  Ini.IniFile (ConfCurr.sFicIni);
			}
			OIni.IniWriteValue ("Param", sParametre, sValeur);
		}
		#region PRIVATE
		/// <summary>
		/// Prefers typed text that matches an item, then the selected item, then the first item; an
		/// empty list throws.
		/// </summary>
		private string RenvCbSelectedValue (ComboBox OCb)
		{
			string sRet = OCb.Text;
			int iSelItem = OCb.SelectedIndex;
			if (sRet.Trim()!=String.Empty && OCb.Items.Contains (sRet))
				sRet = OCb.Items[OCb.Items.IndexOf (sRet)].ToString();
			else
				if (iSelItem < 0)
				sRet = OCb.Items[0].ToString();
			else
				sRet = OCb.Items[OCb.SelectedIndex].ToString();
			
			return sRet;
		}

		public Color RecupBackGrdCfg ()
		{
			Color OCol = Color.FromKnownColor (KnownColor.Control);
			
			try
			{
				// Expects three comma-separated byte values; any parse or range error keeps the
				// default control colour.
				string[] OtRgb = RecupVariableSetting ("background").Split (new char [1] {','});
				OCol = Color.FromArgb (Convert.ToByte (OtRgb[0]),Convert.ToByte (OtRgb[1]),Convert.ToByte (OtRgb[2]));			
			}
			catch 
			{
			}

			return OCol;
		}

		public string RecupVariableSetting (string sBalise)
		{
			return System.Configuration.ConfigurationSettings.AppSettings[sBalise];
			
		}
		#endregion

		public void Dispose ()
		{
			OIni
				= null;
		}

		public Color RecupBackGrdCfg_GbSSR(Color OwnerColorBackground)
		{
			Color OCol = Color.FromKnownColor (KnownColor.Control);
			
			try
			{
				// Adds 80 to red and 24 to green, each capped at 255, and keeps blue: 200,100,50
				// gives 255,124,50.
				OCol = Color.FromArgb (Convert.ToInt32 (OwnerColorBackground.R) + 80<=255? Convert.ToInt32 (OwnerColorBackground.R) + 80:255,
					Convert.ToInt32 (OwnerColorBackground.G) + 24<=255? Convert.ToInt32 (OwnerColorBackground.G) + 24:255,
					Convert.ToInt32 (OwnerColorBackground.B));			
			}
			catch 
			{
				OCol = OwnerColorBackground;
			}

			return OCol;
		}
	}//fin classe OGestionInterface
}
