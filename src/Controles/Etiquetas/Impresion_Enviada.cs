/*
 * Declares Impresion_Enviada, a delegate type with no parameters and no return value.
 */
namespace BelneTra.Controles.Etiquetas
{
    public delegate void Impresion_Enviada();
}
