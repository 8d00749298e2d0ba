using System;
using commun;

namespace traitement.chainage
{
    /// <summary>
    /// Cette classe décrit un enregistrement ANO-INT_SSR du format ANO-INT_SSR
    /// </summary>
    public class OFmtANO_INT
    {
        /// <summary>
        /// Positions are zero-based offsets for Substring, so the four one-character check codes
        /// sit at offsets 4 to 7 and the anonymous number starts right after them at 8.
        /// </summary>
        private const int POS_CRSecu = 4;
        private const int POS_CRDateN = 5;
        private const int POS_CRSex = 6;
        private const int POS_CRAdmin = 7;
        private const int POS_NUMANO = 8;
        /// <summary>
        /// The anonymous number covers offsets 8 to 24 (8 + 17), so the administrative number
        /// starts at 25 and ends at 44; a record shorter than 45 characters makes sNumAdmin throw.
        /// </summary>
        private const int POS_NUMADMIN = 25;

        private const int LG_CR = 1;
        private const int LG_NUMANO = 17;
        private const int LG_NUMADMIN = 20;

        /// <summary>
        /// Every getter reads from this string, so Init must be called first; after Dispose it is
        /// null and any getter throws.
        /// </summary>
        private string sEngtAnoInt = string.Empty;
       
        public OFmtANO_INT()
        {
        }

        /// <summary>
        /// Code retour sur NIR par le ps20
        /// </summary>
        public string sCRSec
        {
            get
            {
                return sEngtAnoInt.Substring(POS_CRSecu, LG_CR);
            }
        }

        /// <summary>
        /// Code retour sur date de naissance par le ps20
        /// </summary>
        public string sCRDatnais
        {
            get
            {
                return sEngtAnoInt.Substring(POS_CRDateN, LG_CR);
            }
        }


        /// <summary>
        /// Code retour sur le sexe par le ps20
        /// </summary>
        public string sCRSex
        {
            get
            {
                return sEngtAnoInt.Substring(POS_CRSex, LG_CR);
            }
        }

        /// <summary>
        /// Code retour sur le champ administratif par le ps20
        /// </summary>
        public string sCRAdm
        {
            get
            {
                return sEngtAnoInt.Substring(POS_CRAdmin, LG_CR);
            }
        }

        /// <summary>
        /// Numéro ANO du champ administratif
        /// </summary>
        public string sNumANO
        {
            get
            {
                return sEngtAnoInt.Substring(POS_NUMANO, LG_NUMANO);
            }
        }

        /// <summary>
        /// Numéro d'admin du champs administratif
        /// </summary>
        public string sNumAdmin
        {
            get
            {
                // Only the administrative number is trimmed, because it is padded to 20
                // characters; the check codes and the anonymous number are returned exactly as
                // stored.
                return sEngtAnoInt.Substring(POS_NUMADMIN, LG_NUMADMIN).Trim(); 
            }
        }

        /// <summary>
        ///  Renseigne l'intégralité de l'enregistrement ANO_INT
        /// </summary>
        /// <param name="sEnrgt">Enregistrement ANO_INT</param>
        public void Init(string sEnrgt)
        {
            // The record is stored as given, without any length check; a short line fails only
            // when a field beyond its end is read.
            sEngtAnoInt = sEnrgt;
        }

        /// <summary>
        /// Libération des ressources
        /// </summary>
        public void Dispose()
        {
            sEngtAnoInt = null;
        }
    }
}
