using System.Collections.Generic;

namespace BelneTra.Controles.Etiquetas
{
    /// <summary>
    /// Una etiqueta a imprimir: la plantilla NiceFile y sus variables con los valores que les
    /// tocan, emparejados por posicion.
    /// </summary>
    public class NiceEtiqueta
    {
        string _NiceFile = "";
        List<string> _Variables = new List<string>();
        List<string> _Values = new List<string>();

        /// <summary>
        /// Ruta de la plantilla de la etiqueta
        /// </summary>
        public string NiceFile { get { return _NiceFile; } set { _NiceFile = value; } }
        /// <summary>
        /// Nombres de las variables de la plantilla
        /// </summary>
        public List<string> Variables { get { return _Variables; } set { _Variables = value; } }
        /// <summary>
        /// Valores de las variables, en el mismo orden
        /// </summary>
        public List<string> Values { get { return _Values; } set { _Values = value; } }
    }
}
