using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelneTra.Imagenes
{
    /// <summary>
    /// Toma fotografias de la pantalla y las guarda en un archivo
    /// </summary>
    public class CapturadorDePantallas
    {
        /// <summary>
        /// Area a capturar
        /// </summary>
        public enum TipoDeCaptura
        {
            PrimaryScreen
        }

        /// <summary>
        /// Captura la pantalla y la guarda en el archivo indicado, lanza una excepcion si no se puede
        /// </summary>
        /// <param name="Tipo">Area a capturar</param>
        /// <param name="Archivo">Archivo donde se guardara la imagen</param>
        /// <param name="Formato">Formato de la imagen</param>
        /// <param name="Escala">Escala de la imagen respecto a la pantalla (1.0 tamaño real)</param>
        /// <param name="ConCursor">Indica si se dibuja el cursor en la imagen</param>
        /// <param name="AlPortapapeles">Indica si la imagen tambien se copia al portapapeles</param>
        public void Capturar(TipoDeCaptura Tipo, string Archivo, AdministradorDeFormatos.Formatos Formato, float Escala,
            bool ConCursor, bool AlPortapapeles)
        {
            Rectangle Area = Screen.PrimaryScreen.Bounds;
            using (Bitmap Pantalla = new Bitmap(Area.Width, Area.Height))
            {
                using (Graphics g = Graphics.FromImage(Pantalla))
                {
                    g.CopyFromScreen(Area.Location, Point.Empty, Area.Size);
                    if (ConCursor)
                        Cursor.Current.Draw(g, new Rectangle(Cursor.Position, Cursor.Current.Size));
                }
                using (Bitmap Imagen = new Bitmap(Pantalla, (int)(Area.Width * Escala), (int)(Area.Height * Escala)))
                {
                    if (AlPortapapeles)
                        Clipboard.SetImage(Imagen);
                    // Se guarda por medio de un stream para que la ruta se resuelva como en el resto de archivos
                    using (FileStream Salida = new FileStream(Archivo, FileMode.Create))
                        Imagen.Save(Salida, AdministradorDeFormatos.ObtenFormato(Formato));
                }
            }
        }
    }
}
