using System;

namespace traitement.facture.format
{
	/// <summary>
	/// Description résumée de ORSFType.
	/// </summary>
	public class ORSFType : ORSF
	{
		public ORSFType()
		{
		}

		public void Typage(string sType)
		{
			// The match ignores case, so "a" is typed as "A". A null sType throws here.
			switch(sType.ToUpper())
			{

				case "A":		// Type= A
				{
					sFmt="A";
					iLong=150;
					iLongSus=152;
					break;
				}
				case "B":		// Type= B
				{
					sFmt="B";
					iLong=130;
					iLongSus=132;
					break;
				}

				case "C":		// Type= C
				{
					sFmt="C";
					iLong=110;
					iLongSus=112;
					break;
				}

				case "I":		// Type= I
				{
					sFmt="I";
					iLong=64;
					iLongSus=66;
					break;
				}

				case "M":		// Type= M
				{
					sFmt="M";
					iLong=100;
					iLongSus=102;
					break;
				}

				case "P":		// Type= P
				{
					sFmt="P";
					iLong=99;
					iLongSus=101;
					break;
				}

				case "H":		// Type= H
				{
					sFmt="H";
					iLong=80;
					iLongSus=82;
					break;
				}

				case "L":		// Type= L
				{
					sFmt="L";
					iLong=139;
					iLongSus=141;
					break;
				}

				// Unknown codes get format X and 0 in both length fields. No case sets iOffset.
				default:
				{
					sFmt="X"; //-> si longueur n'existe pas, aucun contrôle
					iLong=0;
					iLongSus=iLong;
					break;
				}
				
			}
		}
	}
}
