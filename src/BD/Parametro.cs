/*
 * Holds one database command parameter as four settable values: direction, DbType, name and
 * argument value. The class only stores them, and code that builds the real command reads them
 * back through the properties.
 */
using System.Data;

namespace BelneTra.BD
{
    public class Parametro
    {
        /// <summary>
        /// The three-argument constructor sets this to Input, and the property setter can change it
        /// later.
        /// </summary>
        private ParameterDirection direccion;
        private DbType _tipo;
        private string _nombre;
        private object _argumento;

        /// <summary>
        /// An input parameter. The argument order differs from the other constructor.
        /// </summary>
        public Parametro(string _nombre, DbType _tipo, object _argumento)
        {
            direccion = ParameterDirection.Input;
            this._nombre = _nombre;
            this._argumento = _argumento;
            this._tipo = _tipo;
        }

        /// <summary>
        /// Use this constructor for any direction, for example ParameterDirection.Output. The
        /// direction comes first and the name comes third, after the type.
        /// </summary>
        public Parametro(ParameterDirection direction, DbType _tipo, string _nombre, object _argumento)
        {
            direccion = direction;
            this._tipo = _tipo;
            this._nombre = _nombre;
            this._argumento = _argumento;
        }

        public ParameterDirection Direccion
        {
            get { return direccion; }
            set { direccion = value; }
        }
        public DbType Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }         
        public object Argumento
        {
            get { return _argumento; }
            set { _argumento = value; }
        }         
    }
}
