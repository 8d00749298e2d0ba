/*
 * Collects OLogDetail entries and writes them as an XML report, which can then be turned into HTML
 * with an XSL sheet. OCnfCurr must be set first, because every path is built from its log and base
 * folders. GenereLog writes Rapport.xml, embedding the text of each entry's sLog file and one
 * FICERR element per sub-entry. Reading sLogTraitHTML afterwards transforms that XML into
 * Rapport.html, and Dispose forwards to every entry.
 */
using System;
using System.IO;
using commun;
using configuration;
using System.Collections.Generic;
using System.Text;
using System.Xml.Xsl;

using System.Linq;
using System.Runtime.CompilerServices;

namespace traitement.rapport {
    /// <summary>
    /// Cette classe permet de créer un log et de le convertir au format html pour une consultation plus agréable.
    /// </summary>
    public class OLog : List<OLogDetail> {
        #region Membres

        /// <summary>
        /// Set only through the write-only OCnfCurr; every path property dereferences it.
        /// </summary>
        OConfig CnfCurr;
        string LogTrait = string.Empty;
        string LogTraitHTML = string.Empty;
        #endregion

        #region Propriétés


        /// <summary>
        /// Configuration en cours passée en paramètre à la classe
        /// </summary>
        public OConfig OCnfCurr {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { CnfCurr = value; }
        }

        /// <summary>
        /// Fichier de log à généré en sortie de traitement; format xml
        /// </summary>
        public string sLogTraitXML {
            // The path is rebuilt on each read from sDirLog with a literal backslash separator.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CnfCurr.sDirLog + @"\" + "Rapport.xml"; }

        }
        /// <summary>
        /// Convertit le fichier xml de log en fichier html
        /// </summary>
        public string sLogTraitHTML {
            // Each read has side effects: it reloads module_log.xsl from sDirBd and re-transforms
            // Rapport.xml, overwriting Rapport.html. GenereLog must therefore have run first, or
            // Transform fails on the missing XML.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                LogTraitHTML = CnfCurr.sDirLog + @"\" + "Rapport.html";
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(CnfCurr.sDirBd + @"\module_log.xsl");
                xslt.Transform(sLogTraitXML, LogTraitHTML);

                return LogTraitHTML;
            }

        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Génère le log
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenereLog() {
            // Opened outside the try, so a failure to create the file is not wrapped in
            // OException. false overwrites any earlier report, and the declaration below
            // advertises this writer's own encoding name so that readers decode the file the same
            // way.
            StreamWriter oStreamWriter = new StreamWriter(sLogTraitXML, false, Encoding.Default);

            try {
                oStreamWriter.WriteLine(@"<?xml version=" + '\u0022' + "1.0" + '\u0022' + " encoding=" + '\u0022' + oStreamWriter.Encoding.WebName + '\u0022' + "?>");
                // The stylesheet path is relative, so a browser opening Rapport.xml resolves it
                // from the log folder.
                oStreamWriter.WriteLine(@"<?xml-stylesheet href=" + '\u0022' + @"..\sys\bd\module_log.xsl" + '\u0022' + " type=" + '\u0022' + "text/xsl" + '\u0022' + "?>");
                oStreamWriter.WriteLine("<RAPPORT>");

                for (int i = 0; i < this.Count; i++) {
                    oStreamWriter.WriteLine("<LOG>");
                    // TAGNOM holds the entry's position in the list, starting at 0.
                    oStreamWriter.WriteLine("<TAGNOM>{0}</TAGNOM>", i.ToString());
                    oStreamWriter.WriteLine("<NOM><![CDATA[{0}]]></NOM>", this[i].sLib);
                    oStreamWriter.WriteLine("<CONT name=\"\">");
                    // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities
                    // so the file's text cannot break the XML. A missing file yields an empty CONT
                    // element.
                    oStreamWriter.WriteLine(System.Security.SecurityElement.Escape(ConvertisseurFichierVersLog(this[i].sLog)));
                    oStreamWriter.WriteLine("</CONT>");

                    for (int j = 0; j < this[i].Count; j++) {
                        // The sub-entry label is escaped because it sits in an attribute, while
                        // its sLog text is written into CDATA as is.
                        oStreamWriter.WriteLine("<FICERR name=\"{0}\"><![CDATA[{1}]]></FICERR>", System.Security.SecurityElement.Escape(this[i][j].sLib), this[i][j].sLog);
                    }

                    oStreamWriter.WriteLine("</LOG>");
                }

                oStreamWriter.WriteLine("</RAPPORT>");
            }
            catch (Exception ex) {
                // The finally block still runs after this throw, so the writer is closed on
                // failure too.
                throw new OException("Problème lors de la génération du rapport définitif" + Environment.NewLine + ex.Message, ex.InnerException);
            }
            finally {
                oStreamWriter.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {

            // Each entry's Dispose runs, but the list itself keeps its entries.
            foreach (OLogDetail oT in this) {
                oT.Dispose();
            }
        }

        /// <summary>
        /// Convertie du texte contenu dans un fichier en chaine de caractère
        /// </summary>
        /// <param name="sFichier">
        /// Path du fichier
        /// </param>
        ///
        /// <returns> Retourne le contenu du fichier sous forme d'une chaine de caractère.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ConvertisseurFichierVersLog(string sFichier) {
            string sLdc = string.Empty;
            StringBuilder oStrBuild = new StringBuilder();

            FileInfo oFileInfo = new FileInfo(sFichier);

            // A missing file gives an empty string rather than an error.
            if (oFileInfo.Exists) {
                StreamReader oStreamReader = new StreamReader(sFichier, Encoding.Default);
                try {
                    while ((sLdc = oStreamReader.ReadLine()) != null) {
                        // Every line, the last included, gets Environment.NewLine appended, so a
                        // two-line file comes back ending with a newline.
                        oStrBuild.Append(sLdc + Environment.NewLine);
                    }
                    // ToString is evaluated before the finally block runs, so clearing the builder
                    // there does not affect the returned text.
                    return oStrBuild.ToString();
                }
                catch (Exception ex) {
                    throw new OException("Problème lors de la génération du rapport temporaire" + Environment.NewLine + ex.Message, ex.InnerException);
                }
                finally {
                    oStreamReader.Close();
                    sLdc = null;
                    oStrBuild.Remove(0, oStrBuild.Length);
                    oStrBuild = null;
                }
            }
            return string.Empty;
        }
        #endregion
    }


}
