using System;
using System.Drawing;

namespace Quatevia.Windows.Forms
{
	public partial class XPGroupBox
	{
		/// <summary>
		/// Calcule la hauteur de l'entête d'après sa police (celle du contrôle tant que
		/// headerFont n'est pas encore définie) et le rectangle de l'entête.
		/// </summary>
		private int ComputeHeaderHeight()
		{
			Font police = (headerFont != null) ? headerFont : this.Font;
			headerHeight = Math.Max(police.Height + 4, 20);
			headerRect = new Rectangle(0, 0, this.Width - 1, headerHeight);
			return headerHeight;
		}
	}
}
