using System;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.UTILS
{
	/// <summary>
	/// Conversion d'un fichier texte (ANSI, ou UTF-8 / UTF-16 avec BOM) à l'encodage ANSI du
	/// poste (Encoding.Default), en ne gardant que les lignes dont la longueur est comprise entre
	/// iColMin et iColMax ; chaque ligne écartée est signalée dans le rapport.
	/// </summary>
	public class Any2ansi
	{
		public Any2ansi()
		{
		}

		/// <summary>
		/// Compteurs rendus : lignes lues, lignes gardées, lignes écartées. bEcraser : la sortie et
		/// le rapport sont remplacés (sinon complétés).
		/// Retour : 0 correct, 1 lecture de l'entrée, 2 écriture de la sortie, 3 écriture du rapport.
		/// </summary>
		public int any2ansi(string sFicEntree, string sFicSortie, string sFicLog, bool bEcraser,
			int iColMin, int iColMax, out long lNbLignes, out long lNbOk, out long lNbNOk)
		{
			lNbLignes = lNbOk = lNbNOk = 0;
			int iErreur = 1;
			string sLigne;
			try
			{
				using (StreamReader srEntree = new StreamReader(sFicEntree, Encoding.Default, true))
				{
					iErreur = 2;
					using (StreamWriter swSortie = new StreamWriter(sFicSortie, !bEcraser, Encoding.Default))
					{
						iErreur = 3;
						using (StreamWriter swLog = new StreamWriter(sFicLog, !bEcraser, Encoding.Default))
						{
							while (true)
							{
								iErreur = 1;
								if ((sLigne = srEntree.ReadLine()) == null)
									break;
								lNbLignes++;
								if (sLigne.Length >= iColMin && sLigne.Length <= iColMax)
								{
									iErreur = 2;
									swSortie.WriteLine(sLigne);
									lNbOk++;
								}
								else
								{
									iErreur = 3;
									swLog.WriteLine("ligne {0} : {1} caractères, hors de [{2}-{3}]", lNbLignes, sLigne.Length, iColMin, iColMax);
									lNbNOk++;
								}
							}
							iErreur = 3;
						}
						iErreur = 2;
					}
				}
			}
			catch (Exception)
			{
				return iErreur;
			}
			return 0;
		}
	}
}
