/*
 * Keeps a six-row key/value table with columns Zone, Libelle and Valeur, and one string property
 * per row. Each property reads or writes the Valeur cell of a fixed row index and trims only on
 * read. The layout matches the export-side _DatIm, but this is a separate, non-partial type with
 * its own field.
 */
using System;
using System.Data;

namespace sauvegarde
{
    #region Classe traitement _DatIm
    public class _DatIm
    {
        public _DatIm() 
        {
            _mmyBaseDeDonneesDatIm = new System.Data.DataTable();
            // Assigning the getter's result is what builds the schema and rows; the accessors
            // index Rows directly, so without this read each of them would throw on an empty
            // table.
            System.Data.DataTable dtDatIm = myBaseDeDonneesDatIm;
        }

        #region Description des champs constituants la table Datim
        private System.Data.DataTable _mmyBaseDeDonneesDatIm;
        
        /// <summary>
        /// Columns and rows are added on the first read, which the constructor does for the
        /// accessors below.
        /// </summary>
        public System.Data.DataTable myBaseDeDonneesDatIm
        {
            get
            {
                // A table that already has columns is returned as it is, so repeated reads never
                // duplicate rows.
                if (_mmyBaseDeDonneesDatIm.Columns.Count == 0)
                {
                    _mmyBaseDeDonneesDatIm.Columns.Add("Zone", System.Type.GetType("System.Int32"));
                    _mmyBaseDeDonneesDatIm.Columns.Add("Libelle", System.Type.GetType("System.String"));
                    _mmyBaseDeDonneesDatIm.Columns.Add("Valeur", System.Type.GetType("System.String"));

                    // Indices matter: Unique uses row 0, SgnAppli 1, SgnEditUsr 2, SgnCNAM 3,
                    // NbFic 4 and InstUniq 5, so reordering these Add calls changes which value
                    // each property sees.
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 0, "Unique", "DATIM" });
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 1, "Versions applicatives", "" });
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 2, "Edition utilisateur", "" });
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 3, "Signature CNAM", "" });
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 4, "Nombre de fichiers à intégrer", "" });
                    _mmyBaseDeDonneesDatIm.Rows.Add(new object[] { 5, "Installation unicoque", "" });
                }
                return _mmyBaseDeDonneesDatIm;
            }
        }

        public string Unique
        {
            get
            {
                // Trim applies only to the returned text; the stored cell keeps any spaces given
                // to the setter.
                return _mmyBaseDeDonneesDatIm.Rows[0]["Valeur"].ToString().Trim();
            }
            set
            {
                _mmyBaseDeDonneesDatIm.Rows[0]["Valeur"] = value;
            }
        }
        public string SgnAppli
        {
            get
            {
                return _mmyBaseDeDonneesDatIm.Rows[1]["Valeur"].ToString().Trim();
            }
            set
            {
                _mmyBaseDeDonneesDatIm.Rows[1]["Valeur"] = value;
            }
        }
        public string SgnEditUsr
        {
            get
            {
                return _mmyBaseDeDonneesDatIm.Rows[2]["Valeur"].ToString().Trim();
            }
            set
            {
                _mmyBaseDeDonneesDatIm.Rows[2]["Valeur"] = value;
            }
        }

        public string SgnCNAM
        {
            get
            {
                return _mmyBaseDeDonneesDatIm.Rows[3]["Valeur"].ToString().Trim();
            }
            set
            {
                _mmyBaseDeDonneesDatIm.Rows[3]["Valeur"] = value;
            }
        }

        public string NbFic
        {
            get
            {
                return _mmyBaseDeDonneesDatIm.Rows[4]["Valeur"].ToString().Trim();
            }
            set
            {
                // The count is stored as text, so padding such as "009" is kept exactly as given.
                _mmyBaseDeDonneesDatIm.Rows[4]["Valeur"] = value;
            }
        }
        public string InstUniq
        {
            get
            {
                return _mmyBaseDeDonneesDatIm.Rows[5]["Valeur"].ToString().Trim();
            }
            set
            {
                _mmyBaseDeDonneesDatIm.Rows[5]["Valeur"] = value;
            }
        }
#endregion
    }
    #endregion
}
