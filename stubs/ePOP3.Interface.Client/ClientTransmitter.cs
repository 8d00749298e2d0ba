// Remplaçant de Quatevia.ePOP3.Interface.Client.ClientTransmitter (envoi à la plate-forme e-PMSI).
// Copie les fichiers du panier dans <Outbox>\<utilisateur> ; n'appelle aucune adresse réseau.
using System.IO;
using Quatevia.ePOP3;

namespace Quatevia.ePOP3.Interface.Client
{
    public static class ClientTransmitter
    {
        public static void TransmitBasket(Basket oPanier, EPOPClientConfiguration oConf)
        {
            string sDossier = Path.Combine(oConf.Outbox, oConf.EpmsiUser);
            Directory.CreateDirectory(sDossier);
            oPanier.Export(sDossier);
        }
    }
}
