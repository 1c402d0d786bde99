/*
 * Enumerates the encryption algorithm choices: DES, Triple_Des and Rijndael, for security code.
 */
namespace BelneTra.Seguridad
{
    public enum Algoritmo
    {
        DES,
        Triple_Des,
        Rijndael
    }
}
