/*
 * Gives field access to one fixed-width stay record by column offsets. Init stores the line and
 * each property cuts its own substring, so a line too short for a field makes that property throw.
 */
using System;

namespace traitement.chainage
{
	public class OFmtSSRHAB
	{
		const int POS_NUMSEJ=0		, //col
              		POS_DATELUNDI=7		, //col			
					POS_DATEENTREE=15 	, //col
					POS_SRHA = 37		, //col
		          	POS_NUMSEQ=52;
		
		const int	LG_DATELUNDI=8		,
						LG_DATEENTREE=8		,
						LG_NUMSEJ=7 		 ,
						LG_FINESS=9			 ,
						LG_NUMSEQ=7;
		
		private string sEngtSsrhab=String.Empty;

		public OFmtSSRHAB()
		{ }
		#region Accesseurs get
		public string	sNumSej		{get {return sEngtSsrhab.Substring (POS_NUMSEJ,LG_NUMSEJ).Trim();}}				
		public string	sNumSeq		{get {return sEngtSsrhab.Substring (POS_NUMSEQ,LG_NUMSEQ).Trim();}}				
				
		public string	sFiness		{get {return sEngtSsrhab.Substring (POS_SRHA,LG_FINESS);}}
		
		/// <summary>
		/// Starts at column 7, where the 7-character stay number ends. In this date the month is
		/// read at offset 2 and the year at offset 4.
		/// </summary>
		public string	sDateRef	{get {return sEngtSsrhab.Substring (LG_NUMSEJ,LG_DATELUNDI) ;}} 
		public string   sMoisLundi	{get {return sDateRef.Substring (2,2);}}
		public string	sAnneeLundi	{get {return sDateRef.Substring (4,4);}}
		
		public string	sMoisDateEntree		{get {return sDateEntree.Substring (2,2);}}
		public string	sAnneeDateEntree	{get {return sDateEntree.Substring (4,4);}}
		
		/// <summary>
		/// Runs from column 37 to the end of the line, so it includes the 9-character value read by
		/// sFiness.
		/// </summary>
		public string	sSHA		{get {return sEngtSsrhab.Substring (POS_SRHA,sEngtSsrhab.Length - POS_SRHA);}}
		
		public string	sDateEntree	{get {return sEngtSsrhab.Substring (POS_DATEENTREE,LG_DATEENTREE);}}
		
		public string	sDateSortie	{get {return sEngtSsrhab.Substring (23,8);}}
		#endregion 
		public void Init (string sEnrgt)
		{
			sEngtSsrhab=sEnrgt;
		}

		public void Dispose ()
		{
			sEngtSsrhab = null;
		}
	}
}
