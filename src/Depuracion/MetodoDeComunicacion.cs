/*
 * Enumerates the communication methods Mail and FTP, plus None for neither.
 */
using System.Windows.Forms;

namespace BelneTra.Depuracion
{
    public enum MetodoDeComunicacion
    {
        Mail,
        FTP,
        None
    }
}
