/*
 * Turns a Condicion into a short display string that says whether its category is textual or
 * numeric, and passes every other conversion to the expandable-object base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BelneTra.Controles.Grid
{
    class ConvertidorCondiciones: ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Condicion)
            {
                Condicion Cond = (Condicion)value;
                
                // Any Categoria other than TipoCondicion.Texto, whatever its value, is shown as
                // "Numerica".
                return "Condicion de Filtrado: " + (Cond.Categoria == TipoCondicion.Texto ? "Textual" : "Numerica");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
