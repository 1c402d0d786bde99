/*
 * Holds four strings describing a hard disk (drive, model, type and serial number) as a plain
 * settable record with no logic of its own.
 */
using System;

namespace BelneTra.Seguridad
{

    public class InformacionDeDiscoDuro
    {
        private string drive;
        /// <summary>
        /// Every field starts as null, drive included by default, so any property read before it is
        /// set returns null.
        /// </summary>
        private string model = null;
        private string type = null;
        private string serialNo = null;

        public InformacionDeDiscoDuro()
        {
        }

        public string Drive
        {
            get
            {
                return drive;
            }
            set
            {
                drive = value;
            }
        }

        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// The setter stores the value exactly as given, with no trimming or validation.
        /// </summary>
        public string SerialNo
        {
            get
            {
                return serialNo;
            }
            set
            {
                serialNo = value;
            }
        }
    }
}
