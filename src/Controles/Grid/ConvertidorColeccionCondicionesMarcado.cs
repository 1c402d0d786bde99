using System;
using System.ComponentModel;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Shows a fixed caption for ColeccionCondicionesMarcado in property editors. Every other
    /// conversion goes to the base converter.
    /// </summary>
    class ConvertidorColeccionCondicionesMarcado : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(System.String) && value is ColeccionCondicionesMarcado)
            {
                return "Condiciones de Marcado";
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
