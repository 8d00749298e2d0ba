using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace commun
{
    /// <summary>
    /// Classe gérant les variables qui se doivent d'être uniques.
    /// par exemple la chaîne de connection que l'on ne souhaite pas voir initialisée plusieur fois et à plusieur endroit
    /// car elle forcerait à altérer plusieur lignes de code si l'on doit modifier les paramètres de la connection
    /// </summary>
    public class OUniVar
    {
        
        /// <summary>
        /// Structure contenant les informations de connection à la base de données principale
        /// </summary>
        public struct ConexionBDD
        {
            public string sChaineBDD;
            public string sNomBD;
            public string sNomServeur;
            public string sDriver;
            public string sProvider;
            public string sUserId;
            public string sPassword;
        }
        /// <summary>
        /// Structure contenant les informations de version du programme
        /// </summary>
        public struct VersionCurr
        {
            public string VersionNb;
            public string DateVersion;

        };

        public static string sRackImp = string.Empty;
        public static string sConnectionBase = string.Empty;

        /// <summary>
        /// méthode qui renvoi une structure contenant les informations de connection
        /// </summary>
        /// <returns>Structure</returns>
        public static ConexionBDD RenvoiInfosBDD(string sRackImpCurr)
        {
            ConexionBDD ConexCurr = new ConexionBDD();
            try
            {

                // Stored before the reads so other code sees the same ini path even if a read
                // below throws.
                sRackImp = sRackImpCurr;

                ConexCurr.sNomServeur = LogFIC.GetIni(sRackImp, "Connexion", "Nom_Serveur", "localhost");
                ConexCurr.sNomBD = LogFIC.GetIni(sRackImp, "Connexion", "Nom_Base", "agrafv2_ssr_2010");
                ConexCurr.sProvider = LogFIC.GetIni(sRackImp, "Connexion", "Provider", "SQLOLEDB");
                ConexCurr.sUserId = LogFIC.GetIni(sRackImp, "Connexion", "UserId", "sa");
                ConexCurr.sPassword = LogFIC.GetIni(sRackImp, "Connexion", "Password", "");
                ConexCurr.sDriver = LogFIC.GetIni(sRackImp, "Connexion", "Driver", "{SQL Server}");

                // Example: server "localhost", base "db", user "sa" and an empty password give
                // "server=localhost;database=db;persist security info=False;user id=sa;pwd=;".
                ConexCurr.sChaineBDD = "server=" + ConexCurr.sNomServeur + ";database=" + ConexCurr.sNomBD + ";persist security info=False;user id=" + ConexCurr.sUserId + ";pwd=" + ConexCurr.sPassword + ";";
                return ConexCurr;
            }
            catch (System.Exception monException)
            {
                // Only the inner message is kept; the original stack trace and inner exception are
                // dropped.
                throw new System.Exception("OUniVar : RenvoiInfosBDD" + Environment.NewLine + monException.Message);
            }
        }

        /// <summary>
        /// Méthode renvoyant le numero de version du programme
        /// </summary>
        /// <returns></returns>
        static public VersionCurr RenvoiVersionLogiciel()
        {

            VersionCurr VerCurr = new VersionCurr();
            try
            {

                System.IO.TextReader srReader = null;
                // FicVersion returns an empty string when no candidate file is found, and opening
                // that path throws, which ends up wrapped below.
                System.IO.FileStream fsFileStreamObj = new System.IO.FileStream(FicVersion, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                try
                {
                    srReader = new System.IO.StreamReader(fsFileStreamObj, Encoding.UTF8);
                    VerCurr.VersionNb = srReader.ReadLine();
                    srReader.Close();
                }
                finally
                {
                    // The stream and reader are both closed here; closing an already-closed one a
                    // second time is harmless.
                    if (fsFileStreamObj != null)
                        fsFileStreamObj.Close();

                    if (srReader != null)
                        srReader.Close();
                }
                return VerCurr;

            }
            catch (System.Exception monException)
            {
                throw new System.Exception("OUniVar : RenvoiVersionLogiciel()" + Environment.NewLine + monException.Message);
            }
        }
        /// <summary>
        /// Méthode permet de renvoi la date de mis à jour du logiciel
        /// </summary>
        /// <param name="sNomMethodeCourante"></param>
        /// <returns></returns>
        static public VersionCurr RenvoiDateModification(string sNomMethodeCourante)
        {
            VersionCurr VerCurr = new VersionCurr();
            try
            {
                System.IO.FileInfo M = new System.IO.FileInfo(FicVersion);
                VerCurr.DateVersion = M.LastWriteTime.ToString("dd/MM/yyyy");
                return VerCurr;
            }
            catch (System.Exception monException)
            {
                throw new Exception("OUniVar : RenvoiDateModification()" + Environment.NewLine + monException.Message);
            }
        }

        /// <summary>
        /// recherche le fichier de version les éventuels sous répertoires
        /// </summary>
        /// <returns></returns>
        private static string FicVersion
        {
            get
            {
                try
                {
                    string sFic = "";
                    foreach (string sNomFic in System.IO.Directory.GetFiles(System.AppDomain.CurrentDomain.BaseDirectory))
                    {
                        FileInfo F = new FileInfo(sNomFic);
                        foreach (string sNom in ListeFichiersRecherches)
                        {
                            if (sNom.Equals(F.Name))
                                return sNomFic;
                        }

                    }
                    return sFic;
                }
                catch (Exception monException)
                {
                    throw new Exception("OUniVar RenvoiFicVersion()" + Environment.NewLine + monException.Message);
                }
            }
        }
        /// <summary>
        /// Liste des noms des fichiers contenant la version du logiciel
        /// </summary>
        static public List<string> ListeFichiersRecherches
        {
            get
            {
                try
                {
                    List<string> smyLst = new List<string>();
                    smyLst.Add("AGRAF_SSR.exe");

                    return smyLst;
                }
                catch (Exception monException)
                {
                    throw new Exception("OUniVar ListeFichiersRecherches" + Environment.NewLine + monException.Message);
                }
            }
        }

        /// <summary>
        /// Uses the UTC last-write time of the running program, taken from the first command-line
        /// argument, unlike RenvoiDateModification, which uses local time of the version file.
        /// </summary>
        static public string DateOfVersion
        {
            get
            {
                try
                {

                    FileInfo fic = new FileInfo(System.Environment.GetCommandLineArgs()[0]);
                    return "Version " + fic.LastWriteTimeUtc.ToString("dd/MM/yyyy");
                }
                catch (Exception monException)
                {
                    throw new Exception("OUniVar:DateOfVersion" + Environment.NewLine + monException.Message);
                }
            }
        }
    }
}
