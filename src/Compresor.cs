using System.IO;
using System.IO.Compression;

namespace BelneTra
{
    /// <summary>
    /// Compresion de archivos en formato zip
    /// </summary>
    public static class Compresor
    {
        /// <summary>
        /// Comprime una lista de archivos dentro de un archivo zip, cada uno bajo su propio nombre
        /// </summary>
        /// <param name="Archivos">Archivos a comprimir</param>
        /// <param name="ArchivoZip">Archivo zip a generar</param>
        /// <param name="Agregar">Indica si se agregan los archivos a un zip existente en lugar de reemplazarlo</param>
        /// <param name="Nivel">Nivel de compresion de 0 (sin compresion) a 9 (maxima)</param>
        public static void Comprimir(string[] Archivos, string ArchivoZip, bool Agregar, int Nivel)
        {
            CompressionLevel Compresion = Nivel <= 0 ? CompressionLevel.NoCompression : (Nivel < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
            using (FileStream Destino = new FileStream(ArchivoZip, Agregar ? FileMode.OpenOrCreate : FileMode.Create))
            using (ZipArchive Zip = new ZipArchive(Destino, Agregar ? ZipArchiveMode.Update : ZipArchiveMode.Create))
            {
                foreach (string Archivo in Archivos)
                {
                    // El nombre dentro del zip es el del archivo sin su ruta
                    string Nombre = Archivo.Substring(Archivo.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                    ZipArchiveEntry Entrada = Zip.CreateEntry(Nombre, Compresion);
                    using (Stream Origen = File.OpenRead(Archivo))
                    using (Stream Salida = Entrada.Open())
                        Origen.CopyTo(Salida);
                }
            }
        }
    }
}
