/*
 * Declares Impresiones_Terminadas, a delegate type with no parameters and no return value.
 */
namespace BelneTra.Controles.Etiquetas
{
    public delegate void Impresiones_Terminadas();
}
