/*
 * A grid option extending OpcionAH with an OnOpcion event, whose constructors forward menu text,
 * tooltip, image and visibility unchanged to the base.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing;



namespace BelneTra.Controles.Grid
{
	public class OpcionParticular : OpcionAH
	{
		public event OpcionClickeada OnOpcion;

		/// <summary>
		/// Sets nothing itself and leaves every setting to OpcionAH's parameterless constructor.
		/// </summary>
		public OpcionParticular()
		{
		}

		public OpcionParticular(string textoMenu, string toolTip) : base(textoMenu, toolTip)
		{
		}

		public OpcionParticular(string textoMenu, string toolTip, Image imagen) : base(textoMenu, toolTip, imagen)
		{
		}

		public OpcionParticular(string textoMenu, string toolTip, Image imagen, bool visible) : base(textoMenu, toolTip, imagen, visible)
		{
		}
	}
}
