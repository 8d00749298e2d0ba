/*
 * Builds a two-level zip for e-PMSI. Files are registered with ajoutFichier. construitArchive then
 * zips them into DatafileName under RepertoireTemporaire, and wraps that zip, together with a
 * description.xml built from the string properties, into the archive at ArchiveFilePath. The
 * properties and the file list must be set before construitArchive, which combines and creates
 * both paths as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace GestionArchivePop
{
    /// <summary>
    /// Archive e-PMSI : un zip (ArchiveFilePath) qui contient le zip des fichiers ajoutés
    /// (DatafileName, construit dans RepertoireTemporaire) et la description de l'archive.
    /// </summary>
    public class ePOPArchive
    {
        public const string NOM_DESCRIPTION = "description.xml";

        /// <summary>
        /// Paths are kept in the order they were added, with no duplicate check, so a path added
        /// twice gives two entries.
        /// </summary>
        private List<string> Fichiers = new List<string>();

        public string Annee { get; set; }
        public string Finess { get; set; }
        public string Periode { get; set; }
        public string ArchiveFilePath { get; set; }
        public string ApplicationCible { get; set; }
        public string ChampPMSI { get; set; }
        public string TypeArchive { get; set; }
        public string Statut { get; set; }
        public string ApplicationGeneratrice { get; set; }
        public string SignatureApplicationGeneratrice { get; set; }
        public string ArchiveID { get; set; }
        public string NbPartiesArchive { get; set; }
        public string NumeroArchive { get; set; }
        public string DatafileName { get; set; }
        public string RepertoireTemporaire { get; set; }

        /// <summary>
        /// Ajoute un fichier à l'archive
        /// </summary>
        public void ajoutFichier(string sFichier)
        {
            Fichiers.Add(sFichier);
        }

        /// <summary>
        /// Construit le zip des données puis l'archive qui le contient avec sa description
        /// </summary>
        public void construitArchive()
        {
            string sData = Path.Combine(RepertoireTemporaire, DatafileName);
            // The data zip is closed at the end of this block, which writes its central directory.
            // It must be complete before it is copied into the outer archive below.
            using (ZipArchive oData = new ZipArchive(File.Create(sData), ZipArchiveMode.Create))
            {
                foreach (string sFichier in Fichiers)
                {
                    // Only the file name is kept, so every entry sits at the root of the data zip
                    // without its folders.
                    oData.CreateEntryFromFile(sFichier, Path.GetFileName(sFichier));
                }
            }

            // Adds one child per property under the root element "archive". A null property gives
            // an empty element.
            XElement oDescription = new XElement("archive",
                new XElement("Annee", Annee),
                new XElement("Finess", Finess),
                new XElement("Periode", Periode),
                new XElement("ApplicationCible", ApplicationCible),
                new XElement("ChampPMSI", ChampPMSI),
                new XElement("TypeArchive", TypeArchive),
                new XElement("Statut", Statut),
                new XElement("ApplicationGeneratrice", ApplicationGeneratrice),
                new XElement("SignatureApplicationGeneratrice", SignatureApplicationGeneratrice),
                new XElement("ArchiveID", ArchiveID),
                new XElement("NbPartiesArchive", NbPartiesArchive),
                new XElement("NumeroArchive", NumeroArchive),
                new XElement("DatafileName", DatafileName));

            // File.Create replaces an archive that already exists at this path.
            using (ZipArchive oArchive = new ZipArchive(File.Create(ArchiveFilePath), ZipArchiveMode.Create))
            {
                oArchive.CreateEntryFromFile(sData, DatafileName);
                // The entry stream is disposed before the archive, so the XML is flushed into the
                // entry.
                using (Stream oFlux = oArchive.CreateEntry(NOM_DESCRIPTION).Open())
                {
                    oDescription.Save(oFlux);
                }
            }
        }
    }
}
