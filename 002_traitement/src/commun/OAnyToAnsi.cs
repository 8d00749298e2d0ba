/*
 * Runs an external any-to-ANSI conversion of an input file into an output file plus a log, and
 * turns its return code and line counters into exceptions. Codes 1 to 3 report open or write
 * failures. Any other code passes only if at least one line was read and not every line was
 * rejected. Every error is rethrown with a preliminary-processing prefix.
 */
using System;
using System.Windows.Forms;
using QUATEVIA.API.PP.UTILS;

namespace commun
{
	public class OAnyToAnsi
	{
		public OAnyToAnsi()
		{
			
		}

        public void CreaAny2Ansi(string sFicEntree, string sFicSortie, string sFicLog, int iNbCarMin, int iNbCarMax)
		{
			
				long lNbLuLigne = 0,
						lNbLuOk = 0,
						lnbLuNOk = 0;
				int iRetour = 0;

				//Création de l'instance any2ansi	
				QUATEVIA.API.PP.UTILS.Any2ansi objAny2ansi = new QUATEVIA.API.PP.UTILS.Any2ansi();

				try
				{
					iRetour = objAny2ansi.any2ansi(
						sFicEntree,
						sFicSortie,
						sFicLog,
						true,
						iNbCarMin,
						iNbCarMax,
						out lNbLuLigne,
						out lNbLuOk,
						out lnbLuNOk);
		
					switch (iRetour)
					{
						case 1:
							throw new System.Exception ("Problème d'ouverture du fichier d'entrée" + Environment.NewLine);
						case 2:
							throw new OException ("Problème d'écriture du fichier de sortie" + Environment.NewLine);
						case 3:
							throw new OException ("Problème d'écriture du rapport" + Environment.NewLine);
						default:
							// any2ansi returns the lines read, kept and rejected in that order: an
							// empty input, or one whose every line is rejected, is refused.
							if (lNbLuLigne == 0)
								throw new OException ("Aucun enregistement dans le fichier d'entrée" + Environment.NewLine);
							else
								if (lNbLuLigne == lnbLuNOk)
									throw new OException ("Aucun enregistrement exploitable" + Environment.NewLine);
							break;
					} //switch
				}
				catch (System.Exception ex)
				{
					// This also catches the exceptions thrown in the switch above, so each of
					// their messages gets this prefix.
					throw new System.Exception ("Traitement préliminaire ANSI:" + Environment.NewLine + ex.Message, ex.InnerException);
				}
				finally
				{
					objAny2ansi = null;
				}
			}
	}
}
