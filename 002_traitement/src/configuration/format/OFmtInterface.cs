/*
 * Holds static arrays of twelve month names starting with January and seven day names starting
 * with Monday, indexed from zero.
 */
using System;

namespace configuration.format
{
	/// <summary>
	/// Summary description for OFmtInterface.
	/// </summary>
	public class OFmtInterface
	{
		public OFmtInterface()
		{
		}
		
		public static String[] Mois={"Janvier","Février","Mars","Avril","Mai","Juin","Juillet","Aout","Septembre","Octobre","Novembre","Décembre"};

		public static String[] Jour={"Monday","Tuesday","Wednesday","Thursday","Friday","Saturday","Sunday"};

	}
}
