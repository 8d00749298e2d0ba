using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using UtilPOP;

using ControlFiness;

namespace traitement.GestionUM {
    public class OGestionUM : Form {
        #region Attributs
        private List<UM> _lstUMCurr;
        private string _sFichierSauvegarde = string.Empty;
        private string _sFichierSauvegardeMnf = string.Empty;
        #endregion

        #region Accesseurs
        public  List<UM> lstUMCurr {
            get {
                if (_lstUMCurr == null) { throw new Exception("Liste des UM non initialisée"); }
                return _lstUMCurr;
            }
            set { _lstUMCurr = value; }
        }

        public List<AutorMed>                   lstAutorRef         { get; set; }
        public List<CtrlFiness>                 lstFinessRef        { get; set; }
        public Hashtable                        lstTypeHospitRef    { get; set; }
        public bool                             bValidation         { get; set; }
        public string sFichierSauvegarde {
            get {
                if (_sFichierSauvegarde == null || _sFichierSauvegarde == string.Empty) { throw new Exception("Fichier de sauvegarde des UM non initialisée"); }
                return _sFichierSauvegarde;
            }
            set { _sFichierSauvegarde = value; }
        }
        public string sFichierSauvegardeMnf {
            get {
                if (_sFichierSauvegardeMnf == null || _sFichierSauvegardeMnf == string.Empty) { throw new Exception("Fichier de sauvegarde des UM non initialisée"); }
                return _sFichierSauvegardeMnf;
            }
            set { _sFichierSauvegardeMnf = value; }
        }
        #endregion

        #region Constructeurs
        public OGestionUM()
        {
          
            this.InitializeComponent();
        }
        #endregion

        #region Methodes événementielles
        #region Base
        private void OGestionUM_Load(object sender, EventArgs e) {
            try {
                InitalisationInterface();
                this.BackColor = this.Owner.BackColor;
                
            } catch (Exception ex) { throw new Exception("GESTION DES UM" + Environment.NewLine + ex.Message, ex.InnerException); }
        }

        private void InitalisationInterface() {
            try {
                dgvGestionUM.Columns[0].ReadOnly = true;

                if(lstTypeHospitRef == null) { lstTypeHospitRef = new Hashtable(); }
                lstTypeHospitRef.Add("HC", "C");
                lstTypeHospitRef.Add("HP", "P");
                lstTypeHospitRef.Add("Mixte", "M");
                lstFinessRef.Select(x => x.NoFinessEta).GroupBy(x => x).Select(x => {
                    CtrlFiness ctrlFiness = lstFinessRef.Where(y => y.NoFinessEta == x.Key).FirstOrDefault();
                    return ctrlFiness;
                }).ToList().ForEach(g => {
                    cbLstFinessAutor.Items.Add(g.NoFinessEta + " : " + g.RaiSocEt);
                });
                cbLstFinessAutor.SelectedIndex = 0;

                #region Si liste finess annee
                List<CtrlFiness> lstCtrlFinessRef = lstFinessRef.FindAll(g => g.Annee == "9999").ToList();
                bool bAnneeDefut = lstCtrlFinessRef.Count != 0;
                List<UM> lstUMBase = null;
                if (bAnneeDefut) {
                    dgvGestionUM.Columns["Annee"].Visible = false;
                    lstUMBase = lstUMCurr.GroupBy(x => x.CodeUM).Select(x => {
                        UM um = x.FirstOrDefault();
                        return um;
                    }).ToList();
                } else {
                    dgvGestionUM.Columns["Annee"].Visible = true;
                    lstUMBase = lstUMCurr;
                }
                #endregion 

                foreach(UM UMCurr in lstUMBase.OrderBy(x => x.Annee).ThenBy(x => x.CodeUM)) {
                    /* Construction menu déroulant des unités médicales */
                    cbUM.Items.Add(UMCurr.CodeUM);
                    if(bAnneeDefut) { UMCurr.Annee = "9999"; }
                    
                    int iNbLigne = dgvGestionUM.Rows.Add(UMCurr.CodeUM, UMCurr.Annee, string.Empty, UMCurr.FinessGeographique, string.Empty);

                    ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["Autorisations"]).DataSource          = lstAutorRef;
                    ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["Autorisations"]).DisplayMember       = "Libelle";
                    ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["Autorisations"]).Value                = RenvoiLibelleAutorisation(UMCurr.Autorisation);
                    if(bAnneeDefut) {
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).DataSource                   = lstCtrlFinessRef;
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).DisplayMember                = "NoFinessEta";
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).Value                        = UMCurr.FinessGeographique;
                    }else {
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).DataSource = lstFinessRef.FindAll(g => g.Annee == UMCurr.Annee).ToList();
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).DisplayMember= "NoFinessEta";
                        ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["FinessGeo"]).Value = lstFinessRef.FindAll(g => g.Annee == UMCurr.Annee).ToList().Select(h => h.NoFinessEta).Contains(UMCurr.FinessGeographique) ? UMCurr.FinessGeographique : string.Empty;
                    }

                    ((DataGridViewComboBoxCell)dgvGestionUM.Rows[iNbLigne].Cells["TypHospit"]).Value                    = RenvoiLibelleTypeHospit(UMCurr.TypeHosp);
                }
            } catch(Exception ex) { throw new Exception("InitalisationInterface()" + Environment.NewLine + ex.Message, ex.InnerException); }
        }
        #endregion 

        #region IHM
        private void cbUM_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                foreach(DataGridViewRow UMCurr in dgvGestionUM.Rows) { UMCurr.Cells["CodeUM"].Selected = false; }

                foreach(DataGridViewRow UMCurr in dgvGestionUM.Rows) {
                    if (UMCurr.Cells["CodeUM"].Value.ToString() == cbUM.Text) { UMCurr.Cells["CodeUM"].Selected = true; }
                }
            } catch(Exception ex) { MessageBox.Show("RECHERCHE UM" + Environment.NewLine + ex.Message, "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        }
        #endregion 

        #region Bouton de validation
        private void btAnnuler_Click(object sender, EventArgs e) {
            try {
                bValidation = false;
                this.Close();
            } catch(Exception ex) { MessageBox.Show("ANNULATION" + Environment.NewLine + ex.Message, "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        }

        private void btValider_Click(object sender, EventArgs e) {
            try {
                foreach(DataGridViewRow UMCurr in dgvGestionUM.Rows) { UMCurr.Selected = false; }

                lstUMCurr.Clear();
                foreach(DataGridViewRow draCurr in dgvGestionUM.Rows) {
                    UM UMCurr = new UM();
                    UMCurr.CodeUM = draCurr.Cells["CodeUM"].Value.ToString();
                    UMCurr.Annee = draCurr.Cells["Annee"].Value.ToString();
                    
                    if(draCurr.Cells["FinessGeo"].Value != null) {
                        UMCurr.FinessGeographique = draCurr.Cells["FinessGeo"].Value.ToString();
                    }else { UMCurr.FinessGeographique = string.Empty; }
                    if (string.IsNullOrEmpty(UMCurr.FinessGeographique)) {
                        MessageBox.Show("VALIDATION DES UM" + Environment.NewLine + "Au moins un FINESS non renseigné, veuillez compléter les données", "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        draCurr.Cells["FinessGeo"].Selected = true;
                        return;
                    }
                    if (draCurr.Cells["Autorisations"].Value != null && draCurr.Cells["Autorisations"].Value.ToString().Trim() != string.Empty) {
                        UMCurr.Autorisation = RenvoiCodeAutorisation(draCurr.Cells["Autorisations"].Value.ToString());
                    } else {
                        MessageBox.Show("VALIDATION DES UM" + Environment.NewLine + "Au moins une autorisation non renseignée, veuillez compléter les données", "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        draCurr.Cells["Autorisations"].Selected = true;
                        return;
                    }

                    if(draCurr.Cells["TypHospit"].Value.ToString().Trim() != string.Empty) {
                        UMCurr.TypeHosp = lstTypeHospitRef[draCurr.Cells["TypHospit"].Value.ToString()].ToString();
                    }else { UMCurr.TypeHosp = string.Empty; }
                    if(UMCurr.TypeHosp.Trim() == string.Empty) {
                        MessageBox.Show("VALIDATION DES UM" + Environment.NewLine + "Au moins un type d'hospitalisation non renseigné, veuillez compléter les données", "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        draCurr.Cells["TypHospit"].Selected = true;
                        return;
                    }

                    lstUMCurr.Add(UMCurr);
                }

                CopieUMSvg();

                if (cbCopieUM.Checked) {
                    FileInfo flIn = new FileInfo(_sFichierSauvegarde);

                    sfdUMCopie.Title    = "Sauvegarde du fichier des autorisations médicales";
                    sfdUMCopie.Filter   = "All Files (*.*)|*.*";

                    switch (sfdUMCopie.ShowDialog(this)) {
                        case DialogResult.OK:
                            if (File.Exists(flIn.FullName)) {
                                File.Copy(flIn.FullName, sfdUMCopie.FileName, true);
                            }else { throw new FileNotFoundException("Fichier de sauvegarde des UM introuvable", flIn.FullName); }
                            break;
                        case DialogResult.Cancel:
                            MessageBox.Show("Annulation de la copie du fichier de sauvegarde", "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                    }
                }

                bValidation = true;
                this.Close();
            } catch(Exception ex) { MessageBox.Show("VALIDATION" + Environment.NewLine + ex.Message, "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Information); }
        }
        #endregion
        #endregion

        #region Methodes locales
        private void CopieUMSvg() {
            StreamWriter fBin = null;
            try {
                if (File.Exists(_sFichierSauvegardeMnf)) { File.Delete(_sFichierSauvegardeMnf); }

                CreationFichierUMFmtImport(_sFichierSauvegarde);

                fBin = new StreamWriter(_sFichierSauvegardeMnf, false, Encoding.Default);
                fBin.WriteLine(CalculeSignatureRef(_sFichierSauvegarde));
                fBin.Close();
            } catch(Exception ex) { throw new Exception("CopieUMSvg()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if(fBin != null) { fBin.Close(); }
                fBin = null;
            }
        }

        private void CreationFichierUMFmtImport(string sFichier) {
            StreamWriter fBin = null;
            try {
                if (File.Exists(sFichier)) { File.Delete(sFichier); }

                fBin = new StreamWriter(sFichier, false, Encoding.Default);

                foreach(UM UMCurr in lstUMCurr) { fBin.WriteLine(UMCurr.ToString()); }

                fBin.Close();
            } catch(Exception ex) { throw new Exception("CreationFichierUMFmtImport()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if(fBin != null) { fBin.Close(); }
                fBin = null;
            }
        }

        private string RenvoiSignatureRef(string sFichier) {
            StreamReader fBin = null;
            try {
                if(File.Exists(sFichier)) {
                    fBin = new StreamReader(sFichier, Encoding.Default);
                    return fBin.ReadLine().Trim();
                }else { return string.Empty; }
            } catch(Exception ex) { throw new Exception("RenvoiSignatureRef()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if(fBin != null) { fBin.Close(); }
                fBin = null;
            }
        }

        private string CalculeSignatureRef(string sFichier) {
            try {
                return UtilPOP.ControlIntegrite.CalculVersion(new string[] { sFichier });
            } catch(Exception ex) { throw new Exception("CalculeSignatureRef()" + Environment.NewLine + ex.Message, ex.InnerException); }
        }

        private string RenvoiCodeAutorisation(string _sLibelle) {
            string sCodeAutor = String.Empty;
            try {
                sCodeAutor = lstAutorRef.Find(g => g.Libelle == _sLibelle).CodeAutorMed;
            } catch (Exception ex) { throw new Exception("RenvoiCodeAurorisation()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if (sCodeAutor == string.Empty) { sCodeAutor = new AutorMed().CodeAutorMed; }
            }
            return sCodeAutor;
        }

        private string RenvoiLibelleAutorisation(string _sCode) {
            string sAutorisation = String.Empty;
            try {
                if (_sCode.Trim() != string.Empty) { sAutorisation = lstAutorRef.Find(g => g.CodeAutorMed == _sCode)?.Libelle ?? string.Empty; }
            } catch (Exception ex) { throw new Exception("RenvoiCodeAurorisation()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if (sAutorisation == string.Empty) { sAutorisation = new AutorMed().Libelle; }
            }
            return sAutorisation;
        }

        private string RenvoiLibelleTypeHospit(string sCode) {
            string sLibelle = string.Empty;
            try {
                foreach(string sKey in lstTypeHospitRef.Keys) {
                    if(lstTypeHospitRef[sKey].ToString() == sCode) {
                        sLibelle = sKey;
                    }
                }
            } catch(Exception ex) { throw new Exception("RenvoiLibelleTypeHospitalsiation()" + Environment.NewLine + ex.Message, ex.InnerException); } finally {
                if(sLibelle == string.Empty) { sLibelle = new UM().TypeHosp; }
            }
            return sLibelle;
        }

        private void dgvGestionUM_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            try {
                if(e.ColumnIndex == 3) {
                    string valeur = e.FormattedValue.ToString();

                    if (valeur.Trim() != string.Empty && !System.Text.RegularExpressions.Regex.IsMatch(valeur, @"^(\d{2}|[2][AB])\d{7}$")) {
                        e.Cancel = true;
                        throw new Exception("Le FINESS fourni non conforme");
                    }
                }
            } catch(Exception ex) { MessageBox.Show("VALIDATION FINESS" + Environment.NewLine + ex.Message, "GESTION DES UM", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
        }

        private void lAide_MouseEnter(object sender, EventArgs e) {
            ttGestionUM.SetToolTip(lAide, "Cette liste est fournie à titre indicatif." + Environment.NewLine + "Il s'agit des FINESS rattachés au FINESS PMSI fourni ayant une autorisation en SSR dans ARGHOS");
        }
        #endregion         

        #region Code généré par le Concepteur Windows Form
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OGestionUM));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lbUM = new System.Windows.Forms.Label();
            this.dgvGestionUM = new System.Windows.Forms.DataGridView();
            this.btAnnuler = new System.Windows.Forms.Button();
            this.btValider = new System.Windows.Forms.Button();
            this.cbUM = new System.Windows.Forms.ComboBox();
            this.cbCopieUM = new System.Windows.Forms.CheckBox();
            this.sfdUMCopie = new System.Windows.Forms.SaveFileDialog();
            this.ttGestionUM = new System.Windows.Forms.ToolTip(this.components);
            this.lstFinesAutor = new System.Windows.Forms.Label();
            this.cbLstFinessAutor = new System.Windows.Forms.ComboBox();
            this.lAide = new System.Windows.Forms.Label();
            this.CodeUM = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Annee = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TypHospit = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.FinessGeo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Autorisations = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGestionUM)).BeginInit();
            this.SuspendLayout();
            // 
            // lbUM
            // 
            this.lbUM.AutoSize = true;
            this.lbUM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbUM.Location = new System.Drawing.Point(12, 23);
            this.lbUM.Name = "lbUM";
            this.lbUM.Size = new System.Drawing.Size(196, 16);
            this.lbUM.TabIndex = 1;
            this.lbUM.Text = "Recherche par unité médicale : ";
            // 
            // dgvGestionUM
            // 
            this.dgvGestionUM.AllowUserToAddRows = false;
            this.dgvGestionUM.AllowUserToDeleteRows = false;
            this.dgvGestionUM.AllowUserToResizeColumns = false;
            this.dgvGestionUM.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvGestionUM.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CodeUM,
            this.Annee,
            this.TypHospit,
            this.FinessGeo,
            this.Autorisations});
            this.dgvGestionUM.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvGestionUM.Location = new System.Drawing.Point(12, 66);
            this.dgvGestionUM.MultiSelect = false;
            this.dgvGestionUM.Name = "dgvGestionUM";
            this.dgvGestionUM.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvGestionUM.Size = new System.Drawing.Size(745, 299);
            this.dgvGestionUM.TabIndex = 6;
            this.dgvGestionUM.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvGestionUM_CellValidating);
            // 
            // btAnnuler
            // 
            this.btAnnuler.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btAnnuler.Location = new System.Drawing.Point(15, 394);
            this.btAnnuler.Name = "btAnnuler";
            this.btAnnuler.Size = new System.Drawing.Size(107, 23);
            this.btAnnuler.TabIndex = 7;
            this.btAnnuler.Text = "Annuler";
            this.btAnnuler.UseVisualStyleBackColor = true;
            this.btAnnuler.Click += new System.EventHandler(this.btAnnuler_Click);
            // 
            // btValider
            // 
            this.btValider.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btValider.Location = new System.Drawing.Point(577, 392);
            this.btValider.Name = "btValider";
            this.btValider.Size = new System.Drawing.Size(180, 23);
            this.btValider.TabIndex = 8;
            this.btValider.Text = "Valider";
            this.btValider.UseVisualStyleBackColor = true;
            this.btValider.Click += new System.EventHandler(this.btValider_Click);
            // 
            // cbUM
            // 
            this.cbUM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbUM.FormattingEnabled = true;
            this.cbUM.Location = new System.Drawing.Point(214, 20);
            this.cbUM.Name = "cbUM";
            this.cbUM.Size = new System.Drawing.Size(75, 23);
            this.cbUM.TabIndex = 9;
            this.cbUM.SelectedIndexChanged += new System.EventHandler(this.cbUM_SelectedIndexChanged);
            // 
            // cbCopieUM
            // 
            this.cbCopieUM.AutoSize = true;
            this.cbCopieUM.Checked = true;
            this.cbCopieUM.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCopieUM.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbCopieUM.Location = new System.Drawing.Point(577, 367);
            this.cbCopieUM.Name = "cbCopieUM";
            this.cbCopieUM.Size = new System.Drawing.Size(180, 19);
            this.cbCopieUM.TabIndex = 10;
            this.cbCopieUM.Text = "Copie des données validées";
            this.cbCopieUM.UseVisualStyleBackColor = true;
            // 
            // sfdUMCopie
            // 
            this.sfdUMCopie.DefaultExt = "txt";
            this.sfdUMCopie.FileName = "CopieUmValidesSSR.txt";
            // 
            // lstFinesAutor
            // 
            this.lstFinesAutor.AutoSize = true;
            this.lstFinesAutor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstFinesAutor.Location = new System.Drawing.Point(386, 7);
            this.lstFinesAutor.Name = "lstFinesAutor";
            this.lstFinesAutor.Size = new System.Drawing.Size(158, 15);
            this.lstFinesAutor.TabIndex = 11;
            this.lstFinesAutor.Text = "Liste des FINESS autorisés:";
            // 
            // cbLstFinessAutor
            // 
            this.cbLstFinessAutor.FormattingEnabled = true;
            this.cbLstFinessAutor.Location = new System.Drawing.Point(389, 26);
            this.cbLstFinessAutor.Name = "cbLstFinessAutor";
            this.cbLstFinessAutor.Size = new System.Drawing.Size(368, 21);
            this.cbLstFinessAutor.TabIndex = 12;
            // 
            // lAide
            // 
            this.lAide.Image = ((System.Drawing.Image)(resources.GetObject("lAide.Image")));
            this.lAide.Location = new System.Drawing.Point(557, 7);
            this.lAide.Name = "lAide";
            this.lAide.Size = new System.Drawing.Size(21, 19);
            this.lAide.TabIndex = 13;
            this.lAide.MouseEnter += new System.EventHandler(this.lAide_MouseEnter);
            // 
            // CodeUM
            // 
            this.CodeUM.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CodeUM.DefaultCellStyle = dataGridViewCellStyle1;
            this.CodeUM.HeaderText = "UM";
            this.CodeUM.Name = "CodeUM";
            this.CodeUM.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.CodeUM.Width = 49;
            // 
            // Annee
            // 
            this.Annee.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Annee.HeaderText = "Année référence";
            this.Annee.Name = "Annee";
            this.Annee.ReadOnly = true;
            // 
            // TypHospit
            // 
            this.TypHospit.HeaderText = "Type d'hospitalisation";
            this.TypHospit.Items.AddRange(new object[] {
            "HC",
            "HP",
            "Mixte"});
            this.TypHospit.Name = "TypHospit";
            this.TypHospit.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.TypHospit.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // FinessGeo
            // 
            this.FinessGeo.HeaderText = "Finess géographique (obligatoire)";
            this.FinessGeo.Name = "FinessGeo";
            // 
            // Autorisations
            // 
            this.Autorisations.AutoComplete = false;
            this.Autorisations.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Autorisations.DefaultCellStyle = dataGridViewCellStyle2;
            this.Autorisations.HeaderText = "Autorisations médicales";
            this.Autorisations.Name = "Autorisations";
            this.Autorisations.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // OGestionUM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(769, 427);
            this.Controls.Add(this.lAide);
            this.Controls.Add(this.cbLstFinessAutor);
            this.Controls.Add(this.lstFinesAutor);
            this.Controls.Add(this.cbCopieUM);
            this.Controls.Add(this.cbUM);
            this.Controls.Add(this.btValider);
            this.Controls.Add(this.btAnnuler);
            this.Controls.Add(this.dgvGestionUM);
            this.Controls.Add(this.lbUM);
            this.Name = "OGestionUM";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Gestion des unités médicales";
            this.Load += new System.EventHandler(this.OGestionUM_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvGestionUM)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbUM;
        private System.Windows.Forms.DataGridView dgvGestionUM;
        private System.Windows.Forms.Button btAnnuler;
        private System.Windows.Forms.Button btValider;
        private System.Windows.Forms.ComboBox cbUM;
        private System.Windows.Forms.CheckBox cbCopieUM;
        private System.Windows.Forms.SaveFileDialog sfdUMCopie;
        private System.Windows.Forms.ToolTip ttGestionUM;
        private System.Windows.Forms.Label lstFinesAutor;
        private System.Windows.Forms.ComboBox cbLstFinessAutor;
        private System.Windows.Forms.Label lAide;
        private System.Windows.Forms.DataGridViewTextBoxColumn CodeUM;
        private System.Windows.Forms.DataGridViewTextBoxColumn Annee;
        private System.Windows.Forms.DataGridViewComboBoxColumn TypHospit;
        private System.Windows.Forms.DataGridViewComboBoxColumn FinessGeo;
        private System.Windows.Forms.DataGridViewComboBoxColumn Autorisations;
        #endregion
    }
}
