/*
 * Static helpers and private key classes for several coherence checks on SSR stays, each shaped as
 * a LINQ key selector, predicate or projection. The wrapper classes override Equals and
 * GetHashCode so that two instances with the same field values count as one key when grouping,
 * joining or removing duplicates. The anonymous-type keys get the same by-value equality from the
 * language. Several regions repeat identical selectors under different names.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QUATEVIA.API.PP.SSR.CONTROLECOMP;
using CtrlCompSSR.COMMUN;

namespace QUATEVIA.API.PP.SSR
{
    public partial class CtrlCompSSR
    {
    	#region Controle 47

    	/// <summary>
    	/// Builds the exit date as a DDMMYYYY string (5 March 2024 gives "05032024") and passes it
    	/// with the stay's week number and year to ControleIsoWeek. The date counts as valid only
    	/// when that call returns 0.
    	/// </summary>
    	private bool IsDateSorSejIsoSemValid(RefInfosCohSej f)
    	{
    		return ControleIsoWeek(f.dDate_Sor_Sej.Day.ToString("00") +
    		                       f.dDate_Sor_Sej.Month.ToString("00") +
    		                       f.dDate_Sor_Sej.Year.ToString("0000"),
    		                       f.iNumSem, f.sAnnee) == 0;
    	}

    	private static string GetNumSej(RefInfosCohInter f)
    	{
    		return f.sNumSej;
    	}

    	private static string GetNumSeqRHT(InfosTRA f)
    	{
    		return f.sNumSej;
    	}

    	/// <summary>
    	/// Anonymous types compare by all their properties, so rows from the two sources group
    	/// together only when the admin number, RHS sequence, stay number and RHA sequence all
    	/// match.
    	/// </summary>
    	private static object GetGroupKey47(RefInfosCohInter f, InfosTRA g)
    	{
    		return new {f.sNumAdmin, g.iNumSeqRHS, f.sNumSej, f.sNumSeqRHA};
    	}

    	#endregion
        #region Controle 42
		/// <summary>
		/// Keeps a patient's group with its stay count, so Count() runs once per group and the
		/// result can be reused.
		/// </summary>
		private sealed class SejoursPatient
		{
			public IGrouping<string, RefInfosCohInter> parPatient;
			public int nbSej;
		}
		/// <summary>
		/// Equality depends only on the string, so Distinct or Join treat equal patient numbers as
		/// one key. A null number hashes to 0.
		/// </summary>
		private sealed class AnoPlusSej
		{
			public string sNumANOPlusSej;

			public override bool Equals(object obj)
			{
				AnoPlusSej other = obj as AnoPlusSej;
				return other != null && other.sNumANOPlusSej == sNumANOPlusSej;
			}

			public override int GetHashCode()
			{
				return sNumANOPlusSej == null ? 0 : sNumANOPlusSej.GetHashCode();
			}
		}
		private static string GetNumAno(RefInfosCohInter f)
        {
			return f.sNumANO;
        }
		/// <summary>
		/// Count() walks the group once here.
		/// </summary>
		private static SejoursPatient GetPatient42(IGrouping<string, RefInfosCohInter> parPatient)
		{
			return new SejoursPatient { parPatient = parPatient, nbSej = parPatient.Count() };
		}
		private static bool CheckGroupeNb42(SejoursPatient f)
        {
			// Keeps only patients with more than one stay whose key does not begin with seventeen
			// 'X' characters. A group of one stay is dropped, and so is a key such as
			// "XXXXXXXXXXXXXXXXX01" whatever its count.
			return f.nbSej > 1 && !f.parPatient.Key.StartsWith(string.Empty.PadLeft(17, 'X'));
		}
		/// <summary>
		/// Overload of GetPatient42 told apart by its parameter type: it wraps the group key for
		/// key comparison.
		/// </summary>
		private static AnoPlusSej GetPatient42(SejoursPatient f)
		{
			return new AnoPlusSej { sNumANOPlusSej = f.parPatient.Key };
		}
		private static string GetCurrPatient42(RefInfosCohInter f)
		{
			return f.sNumANO;
		}
		private static string GetNumAnoPlusSej(AnoPlusSej ano)
		{
			return ano.sNumANOPlusSej;
		}
		/// <summary>
		/// Returns the stay unchanged and ignores the matched key, in the shape of a join result
		/// selector.
		/// </summary>
		private static RefInfosCohInter GetSej(RefInfosCohInter f, AnoPlusSej ano)
		{
			return f;
		}
		private static string GetAnoSejFromRHT(RefInfosCohInter f)
		{
			return f.sNumANO;
		}
		/// <summary>
		/// Returns the same date as GetDateEntSej. The two differ only in name.
		/// </summary>
		private static DateTime GetDateEntSejMin(RefInfosCohInter f)
		{
			return f.dDate_Ent_Sej;
		}
		private static DateTime GetDateEntSej(RefInfosCohInter f)
		{
			return f.dDate_Ent_Sej;
		}
		private static string GetNumSej42(RefInfosCohInter f)
		{
			return f.sNumSej;
		}
		private static string GetNumSej(InfosTRA f)
		{
			return f.sNumSej;
		}
		private static object GetGroupKey42(RefInfosCohInter f, InfosTRA g)
		{
			return new { f.sNumAdmin, g.iNumSeqRHS, f.sNumSej, f.sNumSeqRHA };
		}
		#endregion
        #region Controle 43
        /// <summary>
        /// True only when sTypHosp equals exactly "1". String == compares by ordinal, and a null
        /// value gives false.
        /// </summary>
        private static bool CheckIsFinessNoNoVtsi(RefInfosCohInter f)
        {
            return f.sTypHosp == "1";
        }
		private static string GetGroupKey43(RefInfosCohInter f)
		{
			return f.sNumANO;
		}
		private static SejoursPatient GetPatient43(IGrouping<string, RefInfosCohInter> parPatient)
		{
			return new SejoursPatient { parPatient = parPatient, nbSej = parPatient.Count() };
		}
		private static bool CheckGroupeNb43(SejoursPatient f)
		{
			// Same rule as CheckGroupeNb42: more than one stay and no 17-'X' prefix on the key.
			return f.nbSej > 1 && !f.parPatient.Key.StartsWith(string.Empty.PadLeft(17, 'X'));
		}
		private static AnoPlusSej GetPatient43(SejoursPatient f)
		{
			return new AnoPlusSej { sNumANOPlusSej = f.parPatient.Key };
		}
		#endregion
        #region CONTRÔLE 38

        /// <summary>
        /// The selectors in this region repeat those of Controle 42 one for one.
        /// </summary>
        private static string GetNumAno38(RefInfosCohInter f)
		{
			return f.sNumANO;
		}

		private static string GetNumAnoPlusSej38(AnoPlusSej ano)
		{
			return ano.sNumANOPlusSej;
		}

		private static RefInfosCohInter GetSej38(RefInfosCohInter f, AnoPlusSej ano)
		{
			return f;
		}

		private static string GetAnoSejFromRHT38(RefInfosCohInter f)
		{
			return f.sNumANO;
		}

		private static DateTime GetDateEntSejMin38(RefInfosCohInter f)
		{
			return f.dDate_Ent_Sej;
		}

		private static DateTime GetDateEntSej38(RefInfosCohInter f)
		{
			return f.dDate_Ent_Sej;
        }

		private static string GetNumSej38(RefInfosCohInter f)
		{
			return f.sNumSej;
        }

		private static string GetNumSej38(InfosTRA f)
		{
			return f.sNumSej;
		}

		private static object GetGroupKey38(RefInfosCohInter f, InfosTRA g)
		{
			return new { f.sNumAdmin, g.iNumSeqRHS, f.sNumSej, f.sNumSeqRHA };
        }

		#endregion
        #region Controle 48
		/// <summary>
		/// Wraps the CM code so that equal codes group as one key. A null code hashes to 0 and
		/// equals another null code.
		/// </summary>
		private sealed class CmcCourant
		{
			public string CmcCurr;

			public override bool Equals(object obj)
			{
				CmcCourant other = obj as CmcCourant;
				return other != null && other.CmcCurr == CmcCurr;
			}

			public override int GetHashCode()
			{
				return CmcCurr == null ? 0 : CmcCurr.GetHashCode();
			}
		}
		private sealed class GmdCourant
		{
			public string GmdCurr;

			public override bool Equals(object obj)
			{
				GmdCourant other = obj as GmdCourant;
				return other != null && other.GmdCurr == GmdCurr;
			}

			public override int GetHashCode()
			{
				return GmdCurr == null ? 0 : GmdCurr.GetHashCode();
			}
		}
		/// <summary>
		/// The day count is its own hash, so equal counts always land in the same bucket.
		/// </summary>
		private sealed class NbJoursCmc
		{
			public int iNbJourCmcRHA;

			public override bool Equals(object obj)
			{
				NbJoursCmc other = obj as NbJoursCmc;
				return other != null && other.iNbJourCmcRHA == iNbJourCmcRHA;
			}

			public override int GetHashCode()
			{
				return iNbJourCmcRHA;
			}
		}
		private sealed class NbJoursGmd
		{
			public int iNbJourGmdRHA;

			public override bool Equals(object obj)
			{
				NbJoursGmd other = obj as NbJoursGmd;
				return other != null && other.iNbJourGmdRHA == iNbJourGmdRHA;
			}

			public override int GetHashCode()
			{
				return iNbJourGmdRHA;
			}
		}
		/// <summary>
		/// Turns one raw line into an InfosRHA through InfosRHA.Parse.
		/// </summary>
		private static InfosRHA GetIRha(string f)
		{
			return InfosRHA.Parse(f);
		}
		private static InfosRHA GetIRhaAlias(InfosRHA f)
		{
			return f;
		}
		/// <summary>
		/// Gives the same key as GetInfosRha: both wrap sCM.
		/// </summary>
		private static CmcCourant GetGroupageCmc(InfosRHA f)
		{
		    return new CmcCourant {CmcCurr = f.sCM};
		}
		private static GmdCourant GetGroupageGme(InfosRHA f)
		{
		    return new GmdCourant {GmdCurr = f.sGME};
		}
		private static CmcCourant GetInfosRha(InfosRHA f)
		{
		    return new CmcCourant {CmcCurr = f.sCM};
		}
		private static string GetCmcCurrFromGroup(CmcCourant f)
		{
			return f.CmcCurr;
		}
		/// <summary>
		/// The day count is the number of entries in lJoursPres, so a record with three days
		/// present gives 3.
		/// </summary>
		private static NbJoursCmc GetNbJourCmcRHA(InfosRHA f)
		{
			return new NbJoursCmc {iNbJourCmcRHA = f.lJoursPres.Count};
		}
		private static int GetNbJourCmcRHAFromGroup(NbJoursCmc f)
		{
			return f.iNbJourCmcRHA;
		}
		/// <summary>
		/// Gives the same key as GetGroupageGme: both wrap sGME.
		/// </summary>
		private static GmdCourant GetInfosRhaAlias(InfosRHA f)
		{
			return new GmdCourant {GmdCurr = f.sGME};
		}
		private static string GetGmdCurrFromGroup(GmdCourant f)
		{
			return f.GmdCurr;
        }
		private static NbJoursGmd GetNbJourGmdRHA(InfosRHA f)
		{
			return new NbJoursGmd {iNbJourGmdRHA = f.lJoursPres.Count};
		}
		private static int GetNbJourGmdRHAFromGroup(NbJoursGmd f)
		{
			return f.iNbJourGmdRHA;
		}
		#endregion

		#region Controle 47
		/// <summary>
		/// Hash is the XOR of the string hash and the RHS number. Equal keys always hash alike, and
		/// collisions are settled by Equals.
		/// </summary>
		private sealed class CleRhaRhs
		{
			public string sNumSeqRHA;
			public int iNumSeqRHS;

			public override bool Equals(object obj)
			{
				CleRhaRhs other = obj as CleRhaRhs;
				return other != null && other.sNumSeqRHA == sNumSeqRHA && other.iNumSeqRHS == iNumSeqRHS;
			}

			public override int GetHashCode()
			{
				return (sNumSeqRHA == null ? 0 : sNumSeqRHA.GetHashCode()) ^ iNumSeqRHS;
			}
		}
		/// <summary>
		/// Three-part key that adds the stay number, so errors from different stays with the same
		/// RHA and RHS numbers stay apart.
		/// </summary>
		private sealed class CleSejRhsRha
		{
			public string sNumSej;
			public int iNumSeqRHS;
			public string sNumSeqRHA;

			public override bool Equals(object obj)
			{
				CleSejRhsRha other = obj as CleSejRhsRha;
				return other != null && other.sNumSej == sNumSej && other.iNumSeqRHS == iNumSeqRHS && other.sNumSeqRHA == sNumSeqRHA;
			}

			public override int GetHashCode()
			{
				return (sNumSej == null ? 0 : sNumSej.GetHashCode()) ^ iNumSeqRHS ^ (sNumSeqRHA == null ? 0 : sNumSeqRHA.GetHashCode());
			}
		}
		/// <summary>
		/// Keeps an error only when its code appears in GENRHACodesErreurs.oLstTotErr.
		/// </summary>
		private static bool GetErreurCtrl47(ErreurSSR f)
		{
			return GENRHACodesErreurs.oLstTotErr.Contains(f.sCode_Err);
		}
		private static CleRhaRhs GetGroupKeyCtrl47(ErreurSSR f)
		{
			return new CleRhaRhs { sNumSeqRHA = f.sNumSeqRHA, iNumSeqRHS = f.iNumSeqRHS };
		}
		private class RhsJoursPres
		{
			public string sNumRHA;
			public int iNumRHS;
			public List<DayOfWeek> lJoursPres;
		}
		/// <summary>
		/// Copies the RHA and RHS numbers from the group key and leaves lJoursPres null.
		/// </summary>
		private static RhsJoursPres GetRhsJoursPresErreurCtrl47(IGrouping<CleRhaRhs, ErreurSSR> LstErr)
		{
			return new RhsJoursPres { sNumRHA = LstErr.Key.sNumSeqRHA, iNumRHS = LstErr.Key.iNumSeqRHS, lJoursPres = null };
		}
		private static CleSejRhsRha GetErrsTriKeyCtrl47(ErreurSSR f)
		{
			return new CleSejRhsRha { sNumSej = f.sNumSej, iNumSeqRHS = f.iNumSeqRHS, sNumSeqRHA = f.sNumSeqRHA };
		}
		/// <summary>
		/// Identity projection that returns the grouping as it is.
		/// </summary>
		private static IGrouping<CleSejRhsRha, ErreurSSR> GetErrsTriCtrl47(IGrouping<CleSejRhsRha, ErreurSSR> ErrsTri)
		{
			return ErrsTri;
		}
		/// <summary>
		/// Reads the RHA sequence from the grouping's key.
		/// </summary>
		private static string GetErrsTriNumRHA(IGrouping<CleSejRhsRha, ErreurSSR> f)
		{
			return f.Key.sNumSeqRHA;
		}
		/// <summary>
		/// Reads the RHS sequence from the grouping's key.
		/// </summary>
		private static int GetErrsTriNumRHS(IGrouping<CleSejRhsRha, ErreurSSR> g)
		{
			return g.Key.iNumSeqRHS;
		}
		private static string GetCodeErr(ErreurSSR f)
		{
			return f.sCode_Err;
		}
		#endregion
    }
}
