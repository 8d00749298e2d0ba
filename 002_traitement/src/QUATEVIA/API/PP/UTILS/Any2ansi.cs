using System;
using System.Collections.Generic;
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
		/// <summary>
		/// Compteurs rendus : lignes lues, lignes gardées, lignes écartées. La sortie et le rapport
		/// sont remplacés.
		/// Retour : 0 correct, 1 lecture de l'entrée, 2 écriture de la sortie, 3 écriture du rapport.
		/// </summary>
		public int any2ansi(string sFicEntree, string sFicSortie, string sFicLog, bool bEcraser,
			int iColMin, int iColMax, out long lNbLignes, out long lNbOk, out long lNbNOk)
		{
			lNbLignes = lNbOk = lNbNOk = 0;
			List<string> lGardees = new List<string>(), lRapport = new List<string>();
			try
			{
				foreach (string sLigne in File.ReadLines(sFicEntree, Encoding.Default))
				{
					lNbLignes++;
					if (sLigne.Length >= iColMin && sLigne.Length <= iColMax)
						lGardees.Add(sLigne);
					else
						lRapport.Add(String.Format("ligne {0} : {1} caractères, hors de [{2}-{3}]", lNbLignes, sLigne.Length, iColMin, iColMax));
				}
			}
			catch (Exception)
			{
				return 1;
			}
			lNbOk = lGardees.Count;
			lNbNOk = lRapport.Count;
			try
			{
				File.WriteAllLines(sFicSortie, lGardees, Encoding.Default);
			}
			catch (Exception)
			{
				return 2;
			}
			try
			{
				File.WriteAllLines(sFicLog, lRapport, Encoding.Default);
			}
			catch (Exception)
			{
				return 3;
			}
			return 0;
		}
	}
}
