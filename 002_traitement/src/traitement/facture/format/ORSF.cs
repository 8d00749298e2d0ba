using System;

namespace traitement.facture.format
{
	/// <summary>
	/// Description résumée de ORSF.
	/// </summary>
	public class ORSF
	{
		/// <summary>
		/// Length of the RSF file header, in characters.
		/// </summary>
		public const int ENTETE=59; // definition d'une constante qui contient la longueur de l'entete d'un fichier RSF
		private string	Type;//!<Type de la proprieté "Nom","."
		private int		Longueur;// !longeur de la proprieté
		/// <summary>
		/// ORSFType sets this two above Longueur for each known record type, e.g. 152 for 150.
		/// </summary>
		private int		LongueurSus;
		private int		OffSet;//!< off set de l'enregistrement
		public ORSF()
		{
		}
		public string sFmt
		{
			get{return Type;}
			set{Type= value;}
		}

		public int iLong
		{
			get{return Longueur;}
			set{Longueur= value;}
		}

		public int iLongSus
		{
			get{return LongueurSus;}
			set{LongueurSus= value;}
		}

		public int iOffset
		{
			get{return OffSet;}
			set{OffSet= value;}
		}

}
}
