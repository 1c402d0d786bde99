using System.Drawing.Imaging;

namespace BelneTra.Imagenes
{
    /// <summary>
    /// Formatos de imagen con los que se guardan las capturas
    /// </summary>
    public static class AdministradorDeFormatos
    {
        /// <summary>
        /// Formatos de imagen disponibles
        /// </summary>
        public enum Formatos
        {
            imgGIF
        }

        /// <summary>
        /// Obtiene el formato de imagen que corresponde
        /// </summary>
        /// <param name="Formato">Formato deseado</param>
        public static ImageFormat ObtenFormato(Formatos Formato)
        {
            switch (Formato)
            {
                case Formatos.imgGIF:
                default:
                    return ImageFormat.Gif;
            }
        }
    }
}
