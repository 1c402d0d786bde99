/*
 * Reads hardware identity through WMI queries: disk models and serials, IP-enabled network
 * adapters, processors, and serials looked up for each logical drive letter. Each Get method runs
 * its own query, maps each result object into a small data record and returns a new list; no state
 * is kept between calls. Network and processor entries that throw while being read are written to
 * the console and skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.ComponentModel;


namespace BelneTra.Seguridad
{
    /// <summary>
    /// Component that Query to the computer for the Serial Numbers and MAC address of the machine
    /// </summary>
    public class InformacionComponente : System.ComponentModel.Component
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #region Constructor
        public InformacionComponente()
        {
            InitializeComponent();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Registers the component with the container, so the component is disposed along with it.
        /// </summary>
        public InformacionComponente(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Pairs Win32_DiskDrive and Win32_PhysicalMedia results by enumeration position: the nth
        /// media serial goes to the nth drive. Drives whose media serial is null are dropped;
        /// drives beyond the last media entry are kept, with no serial assigned here.
        /// </summary>
        public List<InformacionDeDiscoDuro> GetHDs()
        {
            ArrayList aux = new ArrayList();
            List<InformacionDeDiscoDuro> RetorlIDDs;
            List<int> Bads= new List<int>();
            int i = 0;
            ManagementObjectSearcher moSearcherDisk = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject mo in moSearcherDisk.Get())
            {
                InformacionDeDiscoDuro item = new InformacionDeDiscoDuro();
                item.Model = mo["Model"].ToString();
                item.Type = mo["InterfaceType"] == null ? "No Info" : mo["InterfaceType"].ToString();
                aux.Add(item);
            }
            moSearcherDisk = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject mo in moSearcherDisk.Get())
            {
                // Media entries beyond the drive count are ignored.
                if (i >= aux.Count) break;
                InformacionDeDiscoDuro item=(InformacionDeDiscoDuro)aux[i];
                if (mo["SerialNumber"] == null)
                {
                    item.SerialNo = "None";
                    Bads.Add(i);
                }
                else item.SerialNo = mo["SerialNumber"].ToString();
                i++;
            }
            RetorlIDDs = new List<InformacionDeDiscoDuro>();
            i = 0;
            for (; i < aux.Count; i++)
                RetorlIDDs.Add((InformacionDeDiscoDuro)aux[i]);    
            // Removal runs from the highest bad index down, so earlier indices still point at the
            // right drives, e.g. Bads 0 and 2 remove index 2, then 0.
            if (RetorlIDDs.Count>0&&Bads.Count > 0)
                for (i = Bads.Count - 1; i >= 0; i--)
                    RetorlIDDs.RemoveAt(Bads[i]);
            return RetorlIDDs;
        }

        /// <summary>
        /// Returns adapters that have IP enabled and both a caption and a MAC address.
        /// </summary>
        public List<InformacionDeRed> GetMacs()
        {
            List<InformacionDeRed> InformacionDeRed=new List<InformacionDeRed>();
            ManagementObjectSearcher query = null;
            ManagementObjectCollection queryCollection = null;
            query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration where IPEnabled=TRUE");
            queryCollection = query.Get();
            foreach (ManagementObject mo in queryCollection)
            {
                try
                {
                    InformacionDeRed item = new InformacionDeRed();
                    if (mo["Caption"] != null && mo["MacAddress"] != null)
                    {
                        item.Description = mo["Caption"].ToString();
                        // The caption is split at the first ']': the text from the second
                        // character up to it is parsed as the adapter number, and the text two
                        // characters past it becomes the description, e.g. "[00000007] Red" gives
                        // 7 and "Red".
                        item.Number = Int32.Parse(item.Description.Substring(1, item.Description.IndexOf(']') - 1).Trim());
                        item.Description = item.Description.Substring(item.Description.IndexOf(']') + 2);
                        item.MAC = mo["MacAddress"].ToString();
                        // Only the first address, subnet and gateway of each adapter are kept;
                        // missing ones become empty strings.
                        item.IP = mo["IPAddress"] == null ? "" : ((string[])mo["IPAddress"])[0];
                        item.SubNetMask = mo["IPSubnet"] == null ? "" : ((string[])mo["IPSubnet"])[0];
                        item.Gateway = mo["DefaultIPGateway"] == null ? "" : ((string[])mo["DefaultIPGateway"])[0];
                        item.DHCP = mo["DHCPServer"]==null?"":mo["DHCPServer"].ToString();
                        item.DNS = mo["DNSHostName"] == null ? "" : mo["DNSHostName"].ToString();
                        InformacionDeRed.Add(item);
                    }
                }
                catch (Exception e)
                {
                    // A caption that does not parse skips only that adapter.
                    System.Console.WriteLine(e.Message);
                }
            }
            return InformacionDeRed; 
        }
        /// <summary>
        /// Lists processors that report a ProcessorId; the other text fields are trimmed and become
        /// empty strings when missing.
        /// </summary>
        public List<InformacionDeProcesador> GetProcessors()
        {
            List<InformacionDeProcesador> InformacionDeProcesador = new List<InformacionDeProcesador>();
            ManagementObjectSearcher query = null;
            ManagementObjectCollection queryCollection = null;
            query = new ManagementObjectSearcher("Select * From Win32_processor");
            queryCollection = query.Get();
            foreach (ManagementObject mo in queryCollection)
            {
                try
                {
                    InformacionDeProcesador item = new InformacionDeProcesador();
                    if (mo["ProcessorId"] != null)
                    {
                        item.Description = mo["Description"] == null ? "" : mo["Description"].ToString().Trim();
                        item.Manufacturer = mo["Manufacturer"] == null ? "" : mo["Manufacturer"].ToString().Trim();
                        item.ID = mo["ProcessorId"].ToString();
                        item.Name = mo["Name"] == null ? "" : mo["Name"].ToString().Trim();
                        item.Version = mo["Version"] == null ? "" : mo["Version"].ToString().Trim();
                        InformacionDeProcesador.Add(item);
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
            return InformacionDeProcesador;
        }


        #region USB Tools



        /// <summary>
        /// Looks up a serial for every logical drive letter and returns one entry per non-blank
        /// serial, with the drive letter stored in Model and Type set to USB.
        /// </summary>
        public List<InformacionDeDiscoDuro> GetUSBSerials()
        {
            List<InformacionDeDiscoDuro> USBHds = new List<InformacionDeDiscoDuro>();
            List<string> Serials = new List<string>();
            string[] Unidades = Environment.GetLogicalDrives();

            foreach (string Unidad in Unidades)
                Serials.Add(SerialDeUSB.getSerialNumberFromDriveLetter(Unidad));

            foreach (string Serial in Serials)
            {
                if (Serial.Trim().Length==0) continue;
                InformacionDeDiscoDuro Auxiliar= new InformacionDeDiscoDuro();
                // IndexOf finds the first equal serial, so when two drives return the same serial,
                // both entries carry the first drive's letter.
                Auxiliar.Model = Unidades[Serials.IndexOf(Serial)];
                Auxiliar.Type = "USB";
                Auxiliar.SerialNo = Serial;
                USBHds.Add(Auxiliar);
            }
            return USBHds;
        }
        #endregion
    }
}
