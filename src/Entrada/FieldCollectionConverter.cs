using System;
using System.ComponentModel;

namespace BelneTra.Entrada
{
    /// <summary>
    /// Shows a fixed caption for FieldCollection in property editors. Every other conversion goes
    /// to the base converter.
    /// </summary>
    class FieldCollectionConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(System.String) && value is FieldCollection)
            {
                return "Campos de la Tabla";
            }
            return base.ConvertTo(context, culture, value, destType);
        }
    }
}
