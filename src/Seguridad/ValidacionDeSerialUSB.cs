/*
 * Checks a license by comparing USB drive serial numbers, read through HWInfo.GetUSBSerials,
 * against ValidationKey. In Conectado mode, ValidateSesion succeeds when any connected USB has
 * that serial. Otherwise it takes the first two characters of the executable path and uses the
 * first USB whose Model starts with them to decide. Setting ValidationKey to "*" also fills
 * PluggedUSB with the current drive list, and each ValidateSesion call leaves a message in Error.
 */
using System;
using System.Collections.Generic;
using System.Management;
using BelneTra;
using System.Windows.Forms;
using System.ComponentModel;

namespace BelneTra.Seguridad
{
    public class ValidacionDeSerialUSB : Component
    {
        /// <summary>
        /// Created in InitializeComponent and used by both the "*" refresh and ValidateSesion, so
        /// every constructor must run InitializeComponent first.
        /// </summary>
        InformacionComponente HWInfo;
        /// <summary>
        /// Stays null until ValidationKey is set to "*".
        /// </summary>
        private string Pluggeds;
        private TypeValidation _Val;
        private string _ValidationKey;
        private string MensajeError;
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
            HWInfo = new InformacionComponente(components);
        }

        public ValidacionDeSerialUSB(){
            InitializeComponent();
        }
        public ValidacionDeSerialUSB(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }
        [Description("Esta propiedad define si validara que la USB este solamente insertada en la Computadora, O que el programa este corriendo sobre la USB")]
        public TypeValidation Validation
        {
            get { return _Val; }
            set { _Val = value; }
        }
        [Description("Cadena de Texto que debe ser el serial de la USB que se usara como llave del programa. Introduzca como valor de la Propiedad \"*\" para que se refresquen los datos de los usbs insertados a la PC")]
        public string ValidationKey
        {
            get { return _ValidationKey; }
            // The "*" value is stored as the key as well, after the snapshot. Each drive becomes
            // Model---SerialNo|||, so drives with model A and serial 1, then model B and serial 2,
            // give "A---1|||B---2|||".
            set { 
                if(value != null)
                    if (value == "*")
                    {
                        string Ptmp = "";
                        List<InformacionDeDiscoDuro> ListaDeUsbs = HWInfo.GetUSBSerials();
                        foreach (InformacionDeDiscoDuro idh in ListaDeUsbs)
                        {
                            Ptmp += idh.Model;
                            Ptmp += "---";
                            Ptmp += idh.SerialNo;
                            Ptmp += "|||";
                        }
                        Pluggeds = Ptmp;
                    }
                _ValidationKey = value; 
            }
        }
        [Description("Datos de las USBs actualmente conectadas a la PC. Para refrescar estos valores introducir \"*\" en la ValidationKey")]
        public string PluggedUSB{
            get { return Pluggeds; }
        }

        /// <summary>
        /// Rereads the connected USBs on every call and returns whether the license matched.
        /// </summary>
        public bool ValidateSesion(string RutaEjecutable)
        {
            bool Succes = false;
            List<InformacionDeDiscoDuro> ListaDeUsbs = HWInfo.GetUSBSerials();
            MensajeError = "OK";
            InformacionDeDiscoDuro IDD;
            // Stops at the first drive whose SerialNo equals ValidationKey. With no drives
            // connected the result is false.
            if (Validation == TypeValidation.Conectado)
            {
                foreach (InformacionDeDiscoDuro idh in ListaDeUsbs)
                {
                    IDD = idh;
                    if (IDD.SerialNo == ValidationKey)
                    {
                        Succes = true;
                        break;
                    }
                }
                if (!Succes)
                    MensajeError = "No se encontro conectada la USB de Licencia";
            }
            else
            {
                // The path must have at least two characters, or Substring throws. For
                // "e:\app\x.exe" Unidad is "E:".
                string Unidad = RutaEjecutable.ToUpper().Substring(0, 2);
                foreach (InformacionDeDiscoDuro idh in ListaDeUsbs)
                {
                    IDD = idh;
                    // Only the first drive whose upper-cased Model starts with Unidad is checked,
                    // and the break ends the search whatever the serial comparison gives.
                    if (IDD.Model.ToUpper().StartsWith(Unidad))
                    {
                        if (IDD.SerialNo == ValidationKey)
                        {
                            Succes = true;
                        }
                        else
                        {
                            Succes = false;
                        }
                        break;
                    }
                }
                if (!Succes)
                    MensajeError = "El programa no esta corriendo sobre la USB que tiene la licencia del sistema";
            }
            if (MensajeError=="OK" && Succes)
                MensajeError = "No hay ninguna memoria USB conectada...";
            return Succes;
        }
        /// <summary>
        /// Holds the message from the last ValidateSesion call, and is null before the first call.
        /// </summary>
        [Description("Mensaje de descripcion del error al validar... en caso de haberlo claro")]
        public string Error
        {
            get { return MensajeError; }
        }
    }
}
