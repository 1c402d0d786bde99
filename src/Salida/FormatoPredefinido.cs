/*
 * Enumerates ten predefined output formats, from Titulo to BlancoNegro, for the output code.
 */
namespace BelneTra.Salida
{
    public enum FormatoPredefinido
    {
        Titulo,
        BlancoAzul,
        Azul,
        AzulClaro,
        Verde,
        Cafe,
        Naranja,
        Violeta,
        Rojo,
        BlancoNegro
    }
}
