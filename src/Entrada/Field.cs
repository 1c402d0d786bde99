namespace BelneTra.Entrada
{
    /// <summary>
    /// Campo de una tabla de importacion: nombre, tipo y longitud.
    /// </summary>
    public class Field
    {
        string _Name = "";
        FieldType _FieldType;
        int _Length;

        public string Name { get { return _Name; } set { _Name = value; } }
        public FieldType FieldType { get { return _FieldType; } set { _FieldType = value; } }
        public int Length { get { return _Length; } set { _Length = value; } }

        public Field()
        {
        }
    }
}
