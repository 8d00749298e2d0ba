using System.Windows.Forms;

namespace traitement
{
    /// <summary>
    /// Classe représentant La création des tables nécessaires au programme de traitement
    /// </summary>
    public class OCreationBD
    {
        private commun.OTable_BD _OTabCrtBD;

        public OCreationBD()
        {
            // The application signature is "AGRAF_" followed by the first line of the version
            // file.
            _OTabCrtBD = new commun.OTable_BD("AGRAF_"+ commun.OUniVar.RenvoiVersionLogiciel().VersionNb,string.Empty);
        }

        /// <summary>
        /// Méthode permettant de recréer l'ensemble des bases de données
        /// </summary>
        public void CreationBdD()
        {
            _OTabCrtBD.OFmtColCurr.CreateTable();
            _OTabCrtBD.OExpCurr.CreateTable();
            _OTabCrtBD.ORhaCurr.CreateTable();
            _OTabCrtBD.ODatimCurr.myBaseDeDonneesDatIm.TableName = "DatIm";
            _OTabCrtBD.OStaCurr.CreateTable();
            _OTabCrtBD.OTraCurr.CreateTable();
            _OTabCrtBD.OLegCurr.CreateTable();
        }
    }
}
