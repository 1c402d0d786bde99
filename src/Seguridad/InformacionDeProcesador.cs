/*
 * A plain data holder with five public string fields and no methods; nothing here assigns them.
 */
using System;
using System.Management;

namespace BelneTra.Seguridad
{
    public class InformacionDeProcesador
    {
        public String Description;                  
        public String Manufacturer;                 
        public String Name;    
        public String ID;
        public String Version;
    }



}
