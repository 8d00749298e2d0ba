/*
 * Record layouts for two hospital files. Each subclass hides the base's reference length, record
 * length and file name with its own values, so a caller must name the subclass to read them.
 */
namespace traitement.chainage.format
{
	public class OFmtHosp
	{
		static public int	POS_NUMADMINSEJ	    =0,
			LG_NUMADMINSEJ	    =20,
			POS_NUM_REF		    =20,
			LG_NUM_REF		    =0,
			LG_ENRGT		    =0;
		static public string sNomFic = "";

	}

	public class OFmtHospFact : OFmtHosp
	{
		static new public	int		LG_NUM_REF			=9,
			LG_ENRGT			=29;
		
		static new public string sNomFic		= "HOSP-FACT";
	}

	public class OFmtHospPmsi: OFmtHosp
	{
		static new public	int		LG_NUM_REF			=7,
			LG_ENRGT			=27;
		
		static new public string sNomFic		="HOSP-PMSI";
	}
}
