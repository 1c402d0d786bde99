using System;
using System.Management;

namespace BelneTra.Seguridad
{
    /// <summary>
    /// Reads through WMI the serial number of the USB disk behind a drive letter.
    /// </summary>
    public class SerialDeUSB
    {
        /// <summary>
        /// Serial of the USB disk behind driveRoot (e.g. "E:\"), found from the logical disk, its
        /// partition and its disk drive. A drive that is no USB disk gives an empty string.
        /// </summary>
        public static string getSerialNumberFromDriveLetter(string driveRoot)
        {
            string Unidad = driveRoot.TrimEnd('\\');
            ManagementObject Logico = new ManagementObject("Win32_LogicalDisk.DeviceID=\"" + Unidad + "\"");
            foreach (ManagementObject Particion in Logico.GetRelated("Win32_DiskPartition"))
            {
                foreach (ManagementObject Disco in Particion.GetRelated("Win32_DiskDrive"))
                {
                    if (Disco["InterfaceType"] == null || Disco["InterfaceType"].ToString() != "USB" || Disco["PNPDeviceID"] == null)
                        continue;
                    // The PNPDeviceID looks like "USBSTOR\DISK&VEN_X&PROD_Y&REV_1.00\0123456789ABCDEF&0":
                    // the serial is its last part, up to the '&'.
                    string Id = Disco["PNPDeviceID"].ToString();
                    Id = Id.Substring(Id.LastIndexOf('\\') + 1);
                    return Id.Split('&')[0];
                }
            }
            return "";
        }
    }
}
