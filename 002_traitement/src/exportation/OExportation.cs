/*
 * Builds a zip export archive through an ePOPArchive object. MajParam splits a dotted parameter
 * string into three parts, which name the output file and fill the archive's Finess, Annee and
 * Periode. AjoutExport passes files to the archive. GenereExport sets the remaining archive
 * properties and calls construitArchive. OConfCurr must be set first, because the output path, the
 * temporary work folder and the generator name all come from it, while the signature and archive
 * ID are read from sSgnAppli and sSgnDATIM, which stay empty unless assigned.
 */
using System;
using commun;
using configuration;
using GestionArchivePop;

namespace exportation
{
    public class OExportation
    {
        /// <summary>
        /// Read by sNomExp and GenereExport with no null check, so a missing configuration fails
        /// there.
        /// </summary>
        private OConfig MyConfig;
        /// <summary>
        /// Created once in the constructor and reused, so each GenereExport call overwrites its
        /// properties and AjoutExport adds files to this same object; Dispose sets it to null.
        /// </summary>
        private ePOPArchive OArchive;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OExportation()
        {
            OArchive = new ePOPArchive();
        }

        /// <summary>
        /// Configuration courante
        /// </summary>
        public OConfig OConfCurr
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return MyConfig;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                MyConfig = value;
            }
        }

        private string SgnApp = string.Empty;
        private string SgnDAT = string.Empty;
        /// <summary>
        /// Starts as three empty strings, so GenereExport called before any valid MajParam assigns
        /// empty values rather than failing on the index.
        /// </summary>
        private string[] Param = new string[] { string.Empty, string.Empty, string.Empty };
        /// <summary>
        /// Empty until MajParam succeeds, which makes sNomExp end in a bare "\.ano_rha_rsfa.zip".
        /// </summary>
        private string NomExp = string.Empty;


        /// <summary>
        /// Nom complet du fichier d'exportation
        /// </summary>
        public string sNomExp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // For NomExp "A.B.C" this gives sDirExp + "\A.B.C.ano_rha_rsfa.zip"; the path is
                // recomputed on each read.
                return OConfCurr.sDirExp + @"\" + NomExp + ".ano_rha_rsfa.zip";
            }
        }

        /// <summary>
        /// Signature de l'application
        /// </summary>
        public string sSgnAppli
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SgnApp; ;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SgnApp = value;
            }
        }


        /// <summary>
        /// Date archive
        /// </summary>
        public string sSgnDATIM
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SgnDAT; ;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SgnDAT = value;
            }
        }

        /// <summary>
        /// Permet la mise à jour des paramètres de génération de l'archive
        /// </summary>
        /// <param name="sParametres">Les paramètres</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MajParam(string sParametres)
        {
            // Null or empty input leaves both Param and NomExp as they were.
            if (sParametres != string.Empty && sParametres != null)
            {
                // "A.B.C.D" keeps four parts in Param, but only the first three form NomExp; fewer
                // than three parts makes the next line throw IndexOutOfRangeException.
                Param = sParametres.Split('.');
                NomExp = Param[0] + "." + Param[1] + "." + Param[2];
            }
        }

        /// <summary>
        /// Génération de l'export
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenereExport()
        {
            //Suppression existence précédente de fichier
            if (System.IO.File.Exists(sNomExp))
            {
                // This runs outside the try, so an I/O error from the delete reaches the caller as
                // it is, not wrapped in OException.
                System.IO.File.Delete(sNomExp);
            }

            try
            {
                // Param is used by position: part 0 is Finess, part 1 is Annee and part 2 is
                // Periode.
                OArchive.Annee = Param[1];
                OArchive.Finess = Param[0];
                OArchive.Periode = Param[2];
                OArchive.ArchiveFilePath = sNomExp;
                //Ne pas harmoniser avec IATIH_PAT.Facture.Machine_EtatSortie.ExportZip
                OArchive.ApplicationCible = "mat2a";
                OArchive.ChampPMSI = "ssr";
                OArchive.TypeArchive = "ano-rha-sha-rsfa";
                OArchive.Statut = "oqn";
                // Software name and version, joined by a single space.
                OArchive.ApplicationGeneratrice = OConfCurr.RenvoiNomLogiciel() + " " + OConfCurr.RenvoiVersionLogiciel();
                OArchive.SignatureApplicationGeneratrice = sSgnAppli;
                OArchive.ArchiveID = sSgnDATIM;
                OArchive.NbPartiesArchive = "1";
                OArchive.NumeroArchive = "0";
                OArchive.DatafileName = "data.zip";

                //Construction répertoire temporaire
                string strRepExport = OConfCurr.sDirWks + @"\" + @"temp_epop\";
                // The folder is created under the work directory when absent and is then handed to
                // the archive as its temporary location.
                if (!System.IO.Directory.Exists(strRepExport))
                {
                    System.IO.Directory.CreateDirectory(strRepExport);
                }

                OArchive.RepertoireTemporaire = strRepExport;
                OArchive.construitArchive();

            }
            catch (Exception e)
            {
                // The new exception carries the caught message after a fixed prefix, and it takes
                // the caught exception's own InnerException rather than the caught exception
                // itself.
                throw new OException("Création de l'archive" + Environment.NewLine + e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Permet l'ajout d'un fichier à l'export
        /// </summary>
        /// <param name="sFichier">Nom du fichier à ajouter</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AjoutExport(string sFichier)
        {
            OArchive.ajoutFichier(sFichier);
        }

        public void Dispose()
        {
            // After this, GenereExport and AjoutExport act on null fields.
            OArchive = null;
            Param = null;
            NomExp = null;
        }
    }
}
