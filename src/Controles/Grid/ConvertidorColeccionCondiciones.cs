/*
 * Supplies a type converter that shows a ColeccionCondiciones value as a fixed label when
 * converted to string, while keeping it expandable.
 */
using System;
using System.ComponentModel;

namespace BelneTra.Controles.Grid
{
    class ConvertidorColeccionCondiciones : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(System.String) && value is ColeccionCondiciones)
            {
                return "Condiciones de Filtrado";
            }
            // Any other destination type or value gets the expandable converter's default
            // conversion.
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
