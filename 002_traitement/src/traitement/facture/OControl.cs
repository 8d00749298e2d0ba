/*
 * Checks an invoice file. ControlFact sorts the user's file through CTrier using a parameter file
 * written here, passes the sorted file to the native leclcssr routine in the working directory,
 * and copies that routine's fact.err output into a dated log named after Param. OConfCurr must be
 * set, and MajParam must be called before ControlFact because the log path uses Param. Initialise
 * registers the working and temporary files so that Dispose can delete them.
 */
using System;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;

namespace traitement.facture
{
	public class OControl
	{
		#region	variables
		configuration.OConfig ConfCurr;
		TempFileCollection	TmpCol;
		string Param;
		#endregion
	
		[DllImport("leclcssr.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int leclcssr (string sRep, string sFicEntree, string sFicSortie);
		
		#region Constructeurs
		public OControl()
		{
			TmpCol=new TempFileCollection ();
		}
		#endregion
		
		#region Accesseurs
		
		public configuration.OConfig OConfCurr {get {return ConfCurr;} set {ConfCurr=value;}}
		public string sFicFactInter {get {return OConfCurr.sDirWks + "\\rsfa.$$$";}}
		
		/// <summary>
		/// Both paths sit under the temporary collection's BasePath, so they match the entries that
		/// Initialise registers.
		/// </summary>
		string sFicSsp {get {return TmpCol.BasePath + "ssp.txt";}}
		string sFicFactOut {get {return TmpCol.BasePath + "rsfa.rst.$$$";}}
		public string sFicLstErrFact {get {return OConfCurr.sDirWks + "\\lsterrfact.txt";}}		
		public string sFicLog {get {return OConfCurr.sDirLog + "\\" + Param + ".fact.err.txt";}}
		#endregion
		public void MajParam (string sParametres)
		{
			Param = sParametres;
		}
		
		
		public void Initialise ()
		{
			//Application de sécurité false si suppression impossible
			TmpCol.AddFile (OConfCurr.sDirWks + "\\rsfa.$$$",false);
			TmpCol.AddFile (OConfCurr.sDirWks + "\\lsterrfact.txt",false);
			TmpCol.AddFile (OConfCurr.sDirWks + "\\fact.$$$",false);
			TmpCol.AddFile (TmpCol.BasePath + "ssp.txt", false);
			TmpCol.AddFile (TmpCol.BasePath + "rsfa.rst.$$$", false);
		}
		private int CtrlFileOut (string sRep, string sFicEntree, string sFicSortie)
		{
			return leclcssr (sRep, sFicEntree, sFicSortie);
		}

		
		public void ControlFact (string sFicUtil)
		{
			/*
			 * Objet de la méthode: 
			 *  - Trier le fichier sur numéro Séjour/numéro facture
			 * 	- Créer le fichier d'entrée à la méthode leclcssr;
			 *  - Tester le fichier de sortie de la méthode leclcssr
			 *  - Saisir les erreurs NON BLOQUANTES
			 */
			try
			{
				Tri (sFicUtil, sFicFactOut);
			}
			catch (System.Exception ex)
			{
				throw new commun.OException ("Problème de tri dans le contrôle du fichier de RSF" + Environment.NewLine + ex.Message , ex.InnerException);
			}
			
			// A non-zero return from the native routine is a blocking error. The routine gets the
			// working directory with a trailing backslash, the sorted file, and fact.$$$ as its
			// output name.
			if (CtrlFileOut (OConfCurr.sDirWks+"\\", sFicFactOut, "fact.$$$") != 0)
			{
				//Erreur bloquante dans le fichier PMSI
				throw new commun.OException ("Problème dans le contrôle du fichier de RSF" + Environment.NewLine);
			}
			
			//Ecriture du rapport
			try
			{
				RapportFact (OConfCurr.sDirWks);
			}
			catch (System.Exception ex)
			{
				throw ex ;
			}
		}
		private void CreatTriFact (string sFicParamTri, string sFicInTri, string sFicOutTri)
		{
			StreamWriter SW = new StreamWriter (sFicParamTri,false,Encoding.Default);
			
			try
			{
				//Ecriture du fichier de paramètres pour TRIScope
				
				SW.WriteLine ("INPUTFILE(" + sFicInTri + ")");
				SW.WriteLine ("OUTPUTFILE(" + sFicOutTri + ")");
				SW.WriteLine ("FILETYPE(DELIMITED,"+'"'+"0x00"+'"'+" ,"+'"'+"0x0D,0x0A"+'"'+")");
				SW.WriteLine ("KEY(String,ASC,0,39,9)"); //avec ISO
				SW.WriteLine ("KEY(String,ASC,0,0,9)"); //avec ISO
			}
			catch
			{
				throw new commun.OException ("Création du fichier de tri" + Environment.NewLine);
			}
			finally
			{
				SW.Close ();		
			}
		}

		private void Tri (string sFicIn, string sFicOutTri)
		{
			CTrier OTri = new CTrier();
			CreatTriFact  (sFicSsp,
							sFicIn,
							sFicOutTri);
			
			ulong lLgFileIn,
					lNbLigTri;
			
			//Tri du fichier
			if (OTri.LanceTri (sFicSsp, out lLgFileIn, out lNbLigTri) != 0)
			{
				throw new commun.OException ("Tri du fichier erroné" + Environment.NewLine);
			}//if
		}
		
		private void RapportFact (string sRep)
		{
			// The reader opens before the try, so a missing fact.err throws a plain I/O exception
			// rather than the report error below.
			StreamReader SR = new StreamReader (sRep + "\\fact.err", Encoding.Default);
			StreamWriter SW = null;
			string sEnrgt = String.Empty;
			
			try
			{
				// The log is overwritten on each run. It starts with a fixed header and the
				// processing time, and then the native routine's errors are copied line by line.
				SW = new StreamWriter (sFicLog, false, Encoding.Default);
				SW.WriteLine ("------------------------------------------------------------------------");
				SW.WriteLine ("\t\t\tCONTROLE SUR RSF");
				SW.WriteLine ();
				SW.WriteLine ("  Date du traitement: {0}", DateTime.Now.ToString());
				SW.WriteLine ("------------------------------------------------------------------------");
				SW.WriteLine ();
				
				while ((sEnrgt = SR.ReadLine()) != null) 
					SW.WriteLine (sEnrgt);
			}
			catch
			{
				throw new commun.OException ("Problème dans l'écriture du rapport" + Environment.NewLine);
			}
			finally
			{
				SR.Close();
				if (SW != null)
					SW.Close();
				sEnrgt = null;
			}
		}

		public void Dispose ()
		{
			// Deletes every registered file that still exists, including the sorted file and the
			// work files from the check.
			TmpCol.Delete();
			Param = null;
		}
	}
}
