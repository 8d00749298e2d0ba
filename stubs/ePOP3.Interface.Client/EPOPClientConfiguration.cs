// Remplaçant de Quatevia.ePOP3.Interface.Client.EPOPClientConfiguration (configuration du client
// e-PMSI). LoadFromFile lit epop-client.cfg à côté de l'exe : lignes "Cle=Valeur", '#' commente ;
// la clé Outbox nomme le dossier local d'envoi (relatif au dossier de l'exe ou absolu).
using System;
using System.IO;

namespace Quatevia.ePOP3.Interface.Client
{
    public class EPOPClientConfiguration
    {
        private const string NOM_FICHIER = "epop-client.cfg";

        public string EpmsiUser { get; set; }
        public string EpmsiPassword { get; set; }
        /// <summary>
        /// Dossier local où les paniers sont déposés
        /// </summary>
        public string Outbox { get; private set; }

        public void LoadFromFile()
        {
            foreach (string sLigne in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NOM_FICHIER)))
            {
                if (sLigne.StartsWith("Outbox="))
                {
                    Outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sLigne.Substring(7).Trim());
                }
            }
            if (Outbox == null)
            {
                throw new InvalidDataException("Clé Outbox absente de " + NOM_FICHIER);
            }
        }
    }
}
