using System;

namespace VerifDesIntegrite_BD
{
	/// <summary>
	/// Vérificateur d'intégrité de la sauvegarde. OSauvegarde le crée et le libère seulement :
	/// les signatures de la sauvegarde sont calculées par OutilPROP.PropOutil.
	/// </summary>
	public class VerInt
	{
		public VerInt()
		{
		}

		public void Dispose()
		{
		}
	}
}
