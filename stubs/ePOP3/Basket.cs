// Remplaçant de Quatevia.ePOP3.Basket (panier du client e-PMSI, bibliothèque non disponible ici).
// Garde les fichiers ajoutés ; Export les copie dans un dossier local. Aucun accès réseau.
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Quatevia.ePOP3
{
    public class Basket
    {
        private List<string> Fichiers = new List<string>();

        /// <param name="sNom">Nom du panier (non utilisé par ce remplaçant)</param>
        public Basket(string sNom)
        {
        }

        public void AddFile(string sFichier)
        {
            if (!File.Exists(sFichier))
                throw new FileNotFoundException("Fichier à envoyer absent : " + sFichier, sFichier);
            Fichiers.Add(sFichier);
        }

        /// <summary>
        /// Copie les fichiers du panier dans le dossier donné (écrase un fichier de même nom)
        /// </summary>
        public void Export(string sDossier)
        {
            foreach (string sFichier in Fichiers)
            {
                File.Copy(sFichier, Path.Combine(sDossier, Path.GetFileName(sFichier)), true);
            }
        }

        /// <summary>
        /// Signature du client : MD5 (hexadécimal minuscule) de cet assemblage
        /// </summary>
        public static string CalculateEpopSigning()
        {
            using (MD5 oMd5 = MD5.Create())
            {
                return System.BitConverter.ToString(oMd5.ComputeHash(File.ReadAllBytes(typeof(Basket).Assembly.Location))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
