using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using configuration;
using traitement.GestionUM;

namespace ChargementUM
{
    /// <summary>
    /// Chargement de la liste des UM (code UM, autorisation, année) présentes dans le fichier de RHS
    /// en cours de traitement, au format M0x ou M1x (décalage de 13 caractères du groupage)
    /// </summary>
    public class OChargeurUM
    {
        private string _sFicSejour = String.Empty;
        private List<UM> _lstUM = new List<UM>();

        /// <summary>
        /// La configuration et la clé finess.annee.periode ne changent rien à la lecture : la liste
        /// vient du seul fichier de séjour.
        /// </summary>
        public void AffecterConfiguration(OConfig oConfig)
        {
        }

        public void AffecterCle(string sCle)
        {
        }

        public void AffecterFichierSejour(string sFicSejour)
        {
            _sFicSejour = sFicSejour;
        }

        /// <summary>
        /// Lit le fichier de RHS : une UM par couple code UM + année, la première ligne lue donne
        /// son autorisation
        /// </summary>
        public void Charger()
        {
            StreamReader oSR = null;
            string sLitEnr = string.Empty;
            try
            {
                _lstUM = new List<UM>();
                oSR = new StreamReader(_sFicSejour, Encoding.Default);
                while ((sLitEnr = oSR.ReadLine()) != null)
                {
                    // M0x : version en 9 et groupage absent ; M1x : version en 10 et 13 caractères de groupage
                    int iDecalage = (sLitEnr.Length > 12 && sLitEnr.Substring(10, 2) == "M1") ? 13 : 0;
                    // ligne vide ou trop courte pour les champs d'UM : le contrôle de format des RHS la signale
                    if (sLitEnr.Length < 122 + iDecalage)
                        continue;
                    UM UMtmp = new UM();
                    UMtmp.CodeUM = sLitEnr.Substring(115 + iDecalage, 4);
                    UMtmp.Autorisation = sLitEnr.Substring(119 + iDecalage, 3);
                    UMtmp.Annee = sLitEnr.Substring(104 + iDecalage, 4);
                    if (!_lstUM.Select(h => h.CodeUM + h.Annee).Contains(UMtmp.CodeUM + UMtmp.Annee))
                        _lstUM.Add(UMtmp);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("OChargeurUM > Charger()" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally
            {
                if (oSR != null)
                    oSR.Close();
            }
        }

        public List<UM> RenvoiListeUM()
        {
            return _lstUM;
        }
    }
}
