/*
 * Enumerates two validation kinds used by the security code: CorriendoEn and Conectado.
 */
namespace BelneTra.Seguridad
{
    public enum TypeValidation
    {
        CorriendoEn,
        Conectado
    }
}
