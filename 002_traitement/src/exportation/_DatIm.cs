/*
 * Holds the export header as a small DataTable with three columns, Zone, Libelle and Valeur, and
 * six fixed rows numbered 0 to 5. Each string property maps to one row by index: it writes the
 * value as given and reads it back trimmed, so " X " stored in SgnAppli reads as "X". The
 * constructor reads myBaseDeDonneesDatIm once so that the schema and rows exist before any
 * accessor indexes Rows. Without that read, every accessor would fail on an empty table.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace exportation
{
    #region Classe traitement _DatIm
    public partial class _DatIm
    {
        public _DatIm()
        {
            _myBaseDeDonneesDatIm = new System.Data.DataTable();
            System.Data.DataTable dtDatIm = myBaseDeDonneesDatIm;
        }

        private System.Data.DataTable _myBaseDeDonneesDatIm;
        /// <summary>
        /// The three columns and six rows are added on the first read, which the constructor does
        /// for the accessors below.
        /// </summary>
        public System.Data.DataTable myBaseDeDonneesDatIm
        {
            get
            {
               
                // The schema is built only when the table has no columns, so later reads return
                // the same rows and keep any values already set.
                if (_myBaseDeDonneesDatIm.Columns.Count == 0)
                {
                    _myBaseDeDonneesDatIm.Columns.Add("Zone", System.Type.GetType("System.Int32"));
                    _myBaseDeDonneesDatIm.Columns.Add("Libelle", System.Type.GetType("System.String"));
                    _myBaseDeDonneesDatIm.Columns.Add("Valeur", System.Type.GetType("System.String"));
             

                    // Row order is the contract: the accessors below address rows by position 0 to
                    // 5, so inserting a row here shifts every mapping.
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 0, "Unique", "DATIM" });
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 1, "Versions applicatives", "" });
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 2, "Edition utilisateur", "" });
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 3, "Signature CNAM", "" });
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 4, "Nombre de fichiers à intégrer", "" });
                    _myBaseDeDonneesDatIm.Rows.Add(new object[] { 5, "Installation unicoque", "" });
                }
                return _myBaseDeDonneesDatIm;
            }
        }

        public string Unique
        {
            get
            {
                // Row 0 is the only row created with a value; rows 1 to 5 start as empty strings.
                return _myBaseDeDonneesDatIm.Rows[0]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[0]["Valeur"] = value;
            }
        }
        public string SgnAppli
        {
            get
            {
                return _myBaseDeDonneesDatIm.Rows[1]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[1]["Valeur"] = value;
            }
        }
        public string SgnEditUsr
        {
            get
            {
                return _myBaseDeDonneesDatIm.Rows[2]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[2]["Valeur"] = value;
            }
        }

        public string SgnCNAM
        {
            get
            {
                return _myBaseDeDonneesDatIm.Rows[3]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[3]["Valeur"] = value;
            }
        }

        public string NbFic
        {
            get
            {
                return _myBaseDeDonneesDatIm.Rows[4]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[4]["Valeur"] = value;
            }
        }
        public string InstUniq
        {
            get
            {
                return _myBaseDeDonneesDatIm.Rows[5]["Valeur"].ToString().Trim();
            }
            set
            {
                _myBaseDeDonneesDatIm.Rows[5]["Valeur"] = value;
            }
        }
    }
    #endregion
}
