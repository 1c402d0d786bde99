/*
 * Describes one menu option: its text, tooltip, image and visibility flag, all read-write. Every
 * constructor sets Visible to true except the four-argument one, which takes it as given. The
 * TypeConverter attribute ties the class to ConvertidorOpcionesAH, which lets a property grid
 * expand an option into its properties and show it collapsed as a one-line summary.
 */
using System;
using System.ComponentModel;
using System.Drawing;


namespace BelneTra.Controles.Grid
{
    [TypeConverter(typeof(ConvertidorOpcionesAH))]
    public class OpcionAH
    {
        #region Variables
        private string _textoMenu;
        private string _toolTip;
        private Image  _imagen;
	private bool _visible;
        #endregion

        #region Propiedades
        public string TextoMenu
        {
          get {  return _textoMenu; }
          set { _textoMenu = value; }
        }
 
        public string ToolTip
        {
          get {  return _toolTip; }
          set { _toolTip = value; }
        }
        public Image Imagen
        {
          get {  return _imagen; }
          set { _imagen = value; }
        }

	public bool Visible
        {
          get {  return _visible; }
          set { _visible = value; }
        }
        #endregion

        #region Constructores
        public OpcionAH()
        {

	   _visible=true;
        }

        public OpcionAH(string textoMenu, string toolTip)
        {
          _textoMenu = textoMenu;
          _toolTip = toolTip;
          _visible=true;
        }       

        public OpcionAH(string textoMenu, string toolTip, Image imagen)
        {
          _imagen = imagen;
          _textoMenu = textoMenu;
          _toolTip = toolTip;
	  _visible=true;
        }    

 	public OpcionAH(string textoMenu, string toolTip, Image imagen , bool visible)
        {
          _imagen = imagen;
          _textoMenu = textoMenu;
          _toolTip = toolTip;
	  _visible=visible;

        }         
   

        #endregion
    }    
 
    public class ConvertidorOpcionesAH : ExpandableObjectConverter
    {
      /// <summary>
      /// Only the string form of an OpcionAH is customised, as "Opcion: TextoMenu, Desc: ToolTip";
      /// the image and Visible are left out, and null text prints as empty. Every other conversion
      /// falls back to the base converter.
      /// </summary>
      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
          if (destinationType == typeof(string) && value is OpcionAH)
          {
            OpcionAH op = (OpcionAH)value;
            
            return string.Format("Opcion: {0}, Desc: {1}",
             op.TextoMenu, op.ToolTip);

          }
          return base.ConvertTo(context, culture, value, destinationType);
      }     
    }
}
