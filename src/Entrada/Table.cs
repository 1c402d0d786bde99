/*
 * Holds a table's name and its field collection, with property-grid attributes that categorise,
 * label and describe both properties and show the collection through FieldCollectionConverter.
 * Name starts empty, and Fields starts as a new empty collection unless a constructor supplies
 * one.
 */
using System.ComponentModel;


namespace BelneTra.Entrada
{
    public class Table
    {
        string _Name = "";
        FieldCollection _Fields = new FieldCollection();

        [Category("General")]
        [DisplayName("TableName")]
        [Description("Nombre de la Tabla")]
        public string Name { get { return _Name; } set { _Name = value; } }
        [Description("Campos de la Tabla")]
        [Category("General")]
        [TypeConverter(typeof(FieldCollectionConverter))]
        [DisplayName("Fields")]
        public FieldCollection Fields { get { return _Fields; } set { _Fields = value; } }

        public Table()
        {
        }

        public Table(string name)
        {
            Name = name;
        }

        public Table(string name, FieldCollection fields)
        {
            Name = name;
            Fields = fields;
        }
    }
}
