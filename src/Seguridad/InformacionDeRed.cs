using System;

namespace BelneTra.Seguridad
{
    /// <summary>
    /// Plain holder of one network adapter's details, filled by InformacionComponente.GetMacs.
    /// </summary>
    public class InformacionDeRed
    {
        public String Description;
        public int Number;
        public String MAC;
        public String IP;
        public String SubNetMask;
        public String Gateway;
        public String DHCP;
        public String DNS;
    }
}
