/*
 * Describes unit records read from fixed-width lines, their authorisation codes, and the errors
 * raised while reading them. UM.Parse cuts a 16- or 17-character line into code, geographic FINESS
 * number, authorisation and optional hospitalisation type. On any other length it adds a blocking
 * ErrUM to the shared GestionUM.GestionErr.ColListErrUM list and returns null. ToString writes the
 * fields back in the same order and widths, and ToStringExport puts the FINESS number first.
 * AutorMed parses semicolon-separated code and label lines, and ErrUM pairs a faulty UM with a
 * code, label, value and a severity turned from "1" or "2" into text.
 */
using System;
using System.Collections;

using commun;

namespace traitement.GestionUM
{
    public class UM
    {
        private string sAnnee;

        public string Annee
        {
            get { return sAnnee; }
            set { sAnnee = value; }
        }

        private Int32 snObs;

        /// <summary>
        /// Parse sets this from the line number it is given; the default constructor leaves it at
        /// 0.
        /// </summary>
        public Int32 nObs
        {
            get { return snObs; }
            set { snObs = value; }
        }

        private string sCodeUM;

        public string CodeUM
        {
            get { return sCodeUM; }
            set { sCodeUM = value; }
        }

        private string sTypeHosp;

        public string TypeHosp
        {
            get { return sTypeHosp; }
            set { sTypeHosp = value; }
        }

        private string sFinessGeographique;

        public string FinessGeographique
        {
            get { return sFinessGeographique; }
            set { sFinessGeographique = value; }
        }

        private string sAutorisation;

        public string Autorisation
        {
            get { return sAutorisation; }
            set { sAutorisation = value; }
        }


        /// <summary>
        /// Constructeur
        /// </summary>
        public UM()
        {
            nObs = 0;
            CodeUM = String.Empty;
            // The default constructor starts TypeHosp at "HC", while the line-number constructor
            // and Parse leave it empty when no type is given.
            TypeHosp = "HC";
            FinessGeographique = String.Empty;
            // Three spaces, the width Autorisation takes in a line, so ToString keeps the layout
            // even when no authorisation was read.
            Autorisation = String.Empty.PadLeft(3, ' ');
            Annee = String.Empty;
        }

        /// <summary>
        /// Parse uses this both for a parsed unit and to tag an error record with the failing line
        /// number.
        /// </summary>
        public UM(Int32 _nObs)
        {
            nObs = _nObs;
            CodeUM = String.Empty;
            TypeHosp = String.Empty;
            FinessGeographique = String.Empty;
            Autorisation = String.Empty.PadLeft(3, ' ');
            Annee = String.Empty;
        }


        /// <summary>
        /// Méthode permettant d'instancier un objet de type UM
        /// à partir d'une ligne lue dans le fichier des UM
        /// Param<0.sLig0.> ligne lue dans le fichier
        /// Param<0.nbLU0.> numéro de la ligne lue
        /// </summary>
        public static UM Parse(String sLig, ref int nbLu)
        {
            // A null line throws inside the try and yields null without recording an error; the
            // same happens if adding to the error list throws.
            try
            {
                UM UMRet = null;

                // For a 17-character line, positions 0-3 give CodeUM, 4-12 the 9-character FINESS,
                // 13-15 Autorisation and 16 TypeHosp; a 16-character line has no type, so TypeHosp
                // stays empty.
                if (sLig.Length == 16 || sLig.Length == 17)
                {
                    UMRet = new UM(nbLu);
                    UMRet.CodeUM = sLig.Substring(0, 4);
                    UMRet.FinessGeographique = sLig.Substring(4, 9);
                    UMRet.Autorisation = sLig.Substring(13, 3);
                    if (sLig.Length == 17)
                    {
                        UMRet.TypeHosp = sLig.Substring(16, 1);
                    }
                    else {UMRet.TypeHosp = String.Empty;}
                }
                else
                {
                    // Any other length, an empty line included, records a blocking (type "2") A100
                    // error whose UM carries only the line number, and the method then returns
                    // null; nbLu is read here but not changed.
                    global::GestionUM.GestionErr.ColListErrUM.Add(new ErrUM(new UM(nbLu), "A100", "Longueur incorrecte", String.Format("16 caractères attendus| {0} trouvés", sLig.Length), "2"));
                }
                return UMRet;
            }
            catch { return null; }

        }

        /// <summary>
        /// Méthode permettant de copier un objet de type UM (copie par valeur)
        /// Param<0.UM10 : objet dont il faut faire une copie par valeur
        /// </summary>
        public static UM Copy(UM UM1)
        {
            // Created before the try, so a null source still returns a default UM with TypeHosp
            // "HC" and blank fields.
            UM UMRet = new UM();
            try
            {
                // nObs is not copied, so the copy carries 0 from the default constructor.
                UMRet.CodeUM = UM1.CodeUM;
                UMRet.Annee = UM1.Annee;
                UMRet.TypeHosp = UM1.TypeHosp;
                UMRet.FinessGeographique = UM1.FinessGeographique;
                UMRet.Autorisation = UM1.Autorisation;                
                return UMRet;
            }
            catch { return UMRet; }
        }

        /// <summary>
        /// Méthode permettant de représenter l'objet sous forme d'une chaîne de caractères
        /// </summary>
        /// <returns>L'objet UM sous forme d'une chaîne de caractères prête a être écrite dans le fichier</returns>
        public override String ToString()
        {
            try
            {
                // Fields are left-padded to 4, 9, 3 and 1 characters, so an empty TypeHosp becomes
                // one space and a 16-character source line is written back as 17; PadLeft never
                // truncates, so longer values widen the line, and a null field makes the whole
                // result 17 spaces.
                return String.Format("{0}{1}{2}{3}", CodeUM.PadLeft(4, ' '), FinessGeographique.PadLeft(9, ' '), Autorisation.PadLeft(3, ' '), TypeHosp.PadLeft(1, ' '));
            }
            catch { return String.Empty.PadLeft(17, ' '); }
        }

        /// <summary>
        /// Same widths as ToString but with FINESS first and CodeUM second, so code ABCD with
        /// FINESS F gives F, then ABCD, then authorisation and type.
        /// </summary>
        public String ToStringExport()
        {
            try
            {
                return String.Format("{0}{1}{2}{3}", FinessGeographique.PadLeft(9, ' '), CodeUM.PadLeft(4, ' '), Autorisation.PadLeft(3, ' '), TypeHosp.PadLeft(1, ' '));
            }
            catch { return String.Empty.PadLeft(17, ' '); }
        }
    }



    /// <summary>
    /// Code and label pair for an authorisation; the code defaults to three spaces, the same width
    /// Autorisation uses in UM lines.
    /// </summary>
    public class AutorMed
    {
        private string sCodeAutorMed;

        public string CodeAutorMed
        {
            get { return sCodeAutorMed; }
            set { sCodeAutorMed = value; }
        }
        private string sLibelle;

        public string Libelle
        {
            get { return sLibelle; }
            set { sLibelle = value; }
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public AutorMed()
        {
            CodeAutorMed = String.Empty.PadLeft(3, ' ');
            Libelle = String.Empty;
        }

        public static AutorMed Parse(String sLig)
        {
            AutorMed AutorRetour = null;
            try
            {
                // Fields after the second are ignored; a line without ';' has no index 1 and
                // throws, and the rethrown Exception carries the prefixed message and the
                // original's InnerException instead of the original exception.
                String[] tabLig = sLig.Split(';');
                AutorRetour = new AutorMed();

                AutorRetour.CodeAutorMed = tabLig[0].ToString();
                AutorRetour.Libelle = tabLig[1].ToString();
            }
            catch (Exception E) { throw new Exception("AutorMed > Parse()" + Environment.NewLine + E.Message, E.InnerException); }
            finally { if (AutorRetour == null) { AutorRetour = new AutorMed(); } }
            return AutorRetour;
        }

        public static AutorMed Copy(AutorMed AutorCurr)
        {
            AutorMed AutorRet = null;
            try
            {
                // Created before the source is read, so a null source leaves the blank defaults
                // (three-space code, empty label) in the returned object once the exception is
                // swallowed.
                AutorRet = new AutorMed();
                AutorRet.CodeAutorMed = AutorCurr.CodeAutorMed;
                AutorRet.Libelle = AutorCurr.Libelle;
            }
            catch { ; }
            finally { if (AutorRet == null) { AutorRet = new AutorMed(); } }
            return AutorRet;
        }
    }




    /// <summary>
    /// Error record for unit reading; Parse creates these with code A100 and type "2".
    /// </summary>
    public class ErrUM
    {
        private Hashtable hTypeErreur;

        private UM objetErr;

        public UM ObjetErr
        {
            get { return objetErr; }
            set { objetErr = value; }
        }
        private string sCodeErr;

        public string CodeErr
        {
            get { return sCodeErr; }
            set { sCodeErr = value; }
        }

        private string sLibelleErr;

        public string LibelleErr
        {
            get { return sLibelleErr; }
            set { sLibelleErr = value; }
        }

        private string sValeurErr;

        public string ValeurErr
        {
            get { return sValeurErr; }
            set { sValeurErr = value; }
        }

        private string sTypeErr;

        public string TypeErr
        {
            get { return sTypeErr; }
            set { sTypeErr = value; }
        }

        public ErrUM(string _sTypeErr)
        {
            // Each instance builds its own map from severity key to label, and TypeErr stores the
            // label, not the key.
            hTypeErreur = new Hashtable();
            hTypeErreur["1"] = "Non Bloquant";
            hTypeErreur["2"] = "Bloquant";

            ObjetErr = new UM();
            CodeErr = String.Empty;
            LibelleErr = String.Empty;
            ValeurErr = String.Empty;
            // _sTypeErr must be "1" or "2"; any other key makes the lookup return null, and
            // ToString then throws out of the constructor.
            TypeErr = hTypeErreur[_sTypeErr].ToString();
        }


        public ErrUM(UM UMErr, string _CodeErr, string _LibErr, string _ValErr, string _sTypeErr)
        {
            hTypeErreur = new Hashtable();
            hTypeErreur["1"] = "Non Bloquant";
            hTypeErreur["2"] = "Bloquant";

            // The UM is kept as the same reference and is not copied.
            ObjetErr = UMErr;
            CodeErr = _CodeErr;
            LibelleErr = _LibErr;
            ValeurErr = _ValErr;
            TypeErr = hTypeErreur[_sTypeErr].ToString();
        }
    }
}
