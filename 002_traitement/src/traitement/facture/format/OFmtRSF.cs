/*
 * Fixed-width layout tables for record types A, B, I, P, H, C and M. Each base class holds the
 * field lengths shared by its variants, and the _SSR and _MCO subclasses hold the positions. A
 * field is read by pairing a position with a length reached through the same subclass name, such
 * as OFmtRSF_B_SSR.POS_DAT_ENT with the inherited OFmtRSF_B_SSR.LG_DATE.
 */
namespace traitement.facture.format
{
    public class OFmtRSF_A
    {
        public static int POS_FINESS = 1;
        /// <summary>
        /// POS_FINESS 1 plus LG_FINESS 9 gives 10, so the entry number starts right where FINESS
        /// ends.
        /// </summary>
        public static int POS_NUM_ENTREE = 10;
        public static int LG_NUMADMINSEJ = 20;
        public static int LG_NUM_SECU = 13;
        public static int LG_FINESS = 9;
        public static int LG_DATE = 8;
        public static int LG_SEXE = 1;
    }

    public class OFmtRSF_A_SSR : OFmtRSF_A
    {
        public static int POS_DAT_ENT = 62;
        public static int LG_NUM_ENTREE = 9;
        public static int POS_NUMADMINSEJ = 9;
        public static int POS_NUM_SECU = 21;
        public static int POS_DAT_NAIS = 53;
        public static int POS_SEXE = 19;
    }

    public class OFmtRSF_A_MCO : OFmtRSF_A
    {
        /// <summary>
        /// This is 7 against 9 in the SSR layout, and the later MCO positions are each 2 lower: 19
        /// against 21, 51 against 53, and 17 against 19.
        /// </summary>
        public static int LG_NUM_ENTREE = 7;
        public static int POS_NUM_SECU = 19;
        public static int POS_DAT_NAIS = 51;
        public static int POS_SEXE = 17;
    }

    public class OFmtRSF_B
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_B_SSR : OFmtRSF_B
    {
        public static int POS_DAT_ENT = 40;
        /// <summary>
        /// POS_DAT_ENT 40 plus LG_DATE 8 gives 48, so the end date directly follows the entry date,
        /// as in OFmtRSF_I_SSR, where 35 plus 8 gives 43.
        /// </summary>
        public static int POS_DAT_FIN = 48;
    }
    
    public class OFmtRSF_I
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_I_SSR : OFmtRSF_I
    {
        public static int POS_DAT_ENT = 35;
        public static int POS_DAT_FIN = 43;
    }

    public class OFmtRSF_P
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_P_SSR : OFmtRSF_P
    {
        public static int POS_DAT_ACT = 35;
    }

    public class OFmtRSF_H
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_H_SSR : OFmtRSF_H
    {
        public static int POS_DAT_ACT = 35;
    }

    public class OFmtRSF_C
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_C_SSR : OFmtRSF_C
    {
        public static int POS_DAT_ACT = 41;
    }

    public class OFmtRSF_M
    {
        public static int LG_DATE = 8;
    }

    public class OFmtRSF_M_SSR : OFmtRSF_M
    {
        public static int POS_DAT_ACT = 40;
    }
}
