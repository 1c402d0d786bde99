using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace BelneTra.Controles
{
    /// <summary>
    /// Implementa el modelo de propiedad tipo -> valor - tipo de dato
    /// usada para leer y guardar la información de estas variables en un archivo
    /// </summary>
    public class Propiedades : Component
    {
        /// <summary>
        /// These are parallel lists: the value of Properties[i] is Values[i]. Every add, remove and
        /// clear touches both, so they must stay the same length. Names are compared
        /// case-sensitively.
        /// </summary>
        List<string> Properties;
        List<string> Values;
        string _FileName;
        bool _Crypted = false;
        string _Path;
        private System.ComponentModel.IContainer components = null;

        public Propiedades()
        {
            InitializeComponent();
            this.Properties = new List<string>();
            this.Values = new List<string>();
            this._FileName = "";
            this._Crypted = false;
            // _Path is set directly, bypassing the setter. While it stays empty, Path + FileName
            // is just FileName, resolved against the current working directory.
            this._Path = "";
        }

        public Propiedades(System.ComponentModel.IContainer container)
        {
            //Required For Windows.Forms Class Composition Designer support
            container.Add(this);

            InitializeComponent();
            this.Properties = new List<string>();
            this.Values = new List<string>();
            this._FileName = "";
            this._Crypted = false;
            this._Path = "";
        }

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

        [Description("Ruta donde estara el archivo de lectura/escritura de las propiedades")]
        public string Path
        {
            get { return (this._Path); }
            set
            {
                if (value != null)
                {
                    // Guarantees a trailing backslash so that Path + FileName forms a full path.
                    // For example, "C:\Datos" becomes "C:\Datos\"; an empty path stays empty, so
                    // the file is looked for in the working folder.
                    if (value == "" || value.EndsWith("\\"))
                        this._Path = value;
                    else
                        _Path = value + "\\";
                }
                else
                    Path = "";
            }
        }
        [Description("Indica si el archivo donde se guardara/leera la informacion estara encriptado o sera texto plano")]
        public bool Crypted
        {
            get { return (this._Crypted); }
            set { this._Crypted = value; }
        }
        [Description("Nombre del archivo donde se guardaran los datos de este control, propiedad <-> valor")]
        public string FileName
        {
            get { return (this._FileName); }
            set { this._FileName = value; }
        }
        /// <summary>
        /// Obtiene un valor de una propiedad especifica por su nombre
        /// </summary>
        /// <param name="property">Nombre/Clave de la propiedad</param>
        /// <returns>Valor de Propiedad si Encontrada o null si no existe</returns>
        public string GetValue(string property)
        {
            if (property != null)
                if (this.Properties.Contains(property))
                    return (Values[Properties.IndexOf(property)]);
            return null;
        }
        /// <summary>
        /// Obtiene un valor de una propiedad especifica por su nombre
        /// </summary>
        /// <param name="index">Indice de la posicion de la propiedad</param>
        /// <returns>Valor de Propiedad si Encontrada o null si no existe</returns>
        public string GetValue(int index)
        {
            // Only the upper bound is checked. A negative index reaches the list and throws.
            if (this.Properties.Count > index)
                return (Values[index]);
            else
                return null;
        }
        /// <summary>
        /// Obtiene el nombre de una propiedad en particular
        /// </summary>
        /// <param name="index">Indice de la posicion de la propiedad</param>
        /// <returns>Nombre/Clave de la propiedad si Encontrada o null si no existe</returns>
        public string GetProperty(int index)
        {
            if (this.Properties.Count > index)
                return (this.Properties[index]);
            else
                return null;
        }
        /// <summary>
        /// Obtiene una lista de las propiedades que se tienen 
        /// </summary>
        /// <returns>Lista de propiedades o null en caso de que no se tengan propiedades</returns>
        public string[] GetProperties()
        {
            return (Properties.ToArray());
        }
        /// <summary>
        /// Obtiene una lista de los valores de las propiedades que se tienen
        /// </summary>
        /// <returns>Lista de valores de las propiedades o null en caso de que no se tengan propiedades</returns>
        public string[] GetValues()
        {
            return (Values.ToArray());
        }
        /// <summary>
        /// Administra los valores de las propiedades, primero busca la propiedad de forma interna y 
        /// posteriormente coloca un nuevo valor, en caso de no existir la propiedad la agrega automaticamente
        /// </summary>
        /// <param name="property">Clave/Nombre de la propiedad</param>
        /// <param name="value">Valor de la propiedad, colocar Null para eliminarlo</param>
        public void SetValue(string property, string value)
        {
            if (property != null)
            {
                // An unknown name is appended through AddProperty, which silently ignores blank
                // names. A null value is stored as an empty string, so the entry is kept, not
                // removed.
                if (this.Properties.Contains(property))
                    Values[Properties.IndexOf(property)] = value == null ? "" : value;
                else
                    AddProperty(property, value);
            }
        }
        /// <summary>
        /// Administra los valores de las propiedades colocando un nuevo valor a la propiedad indicada
        /// </summary>
        /// <param name="index">Indice de la Posicion de la Propiedad</param>
        /// <param name="value">Valor de la propiedad, colocar Null para eliminarlo</param>
        public void SetValue(int index, string value)
        {
            // An index past the end throws instead of adding an entry. A null value becomes an
            // empty string.
            if (this.Properties.Count > index)
                Values[index] = value == null ? "" : value;
            else
                throw (new Exception("Indice fuera de rango"));
        }
        /// <summary>
        /// Agrega un nuevo elemento a la lista de parametros
        /// </summary>
        /// <param name="property">Nombre de la Propiedad</param>
        /// <param name="value">Valor de la Propiedad</param>
        public void AddProperty(string property, string value)
        {
            // Null or whitespace-only names are ignored without error. A duplicate name throws.
            if (property != null && property.Trim().Length > 0)
            {
                if (this.Properties.Contains(property))
                {
                    throw (new Exception("Ya existe una propiedad con ese nombre"));
                }
                this.Properties.Add(property);
                this.Values.Add(value == null ? "" : value);
            }
        }
        /// <summary>
        /// Elimina todos los valores de todos los indices de las propiedades
        /// </summary>
        public void ClearProperties()
        {
            this.Properties.Clear();
            this.Values.Clear();
        }
        /// <summary>
        /// Elimina una propiedad especifica por su indice de posicion
        /// </summary>
        /// <param name="index">Indice de la posicion de la propiedad</param>
        /// <returns>True en caso de ser eliminada, False en caso contrario</returns>
        public bool RemoveProperty(int index)
        {
            if (this.Properties.Count > index && this.Values.Count > index)
            {
                this.Properties.RemoveAt(index);
                this.Values.RemoveAt(index);
                return (true);
            }
            return (false);
        }
        /// <summary>
        /// Elimina una propiedad especifica por medio de su nombre
        /// </summary>
        /// <param name="property">Nombre/Clave de la propiedad</param>
        /// <returns>True en caso de ser eliminada, False en caso contrario</returns>
        public bool RemoveProperty(string property)
        {
            int ind = 0;
            bool Resultado = false;
            if (property != null)
            {
                ind = Properties.IndexOf(property);
                if (ind >= 0)
                    Resultado = RemoveProperty(ind);
            }
            return (Resultado);
        }
        /// <summary>
        /// Crea un archivo y guarda los datos actuales de propiedades de esta clase
        /// </summary>
        public void SaveData()
        {
            // Overwrites any existing file. Writes one line per entry as "name|value" and skips
            // entries with blank names.
            StreamWriter Ficha = new StreamWriter(Path + FileName, false);
            string Aux;
            for (int ind = 0; ind < this.Properties.Count; ind++)
            {
                if (Properties[ind].Trim() != "")
                {
                    Aux = Properties[ind] + "|" + Values[ind];
                    // Each line is encrypted separately with the same passphrase. LoadData must
                    // therefore decrypt line by line, using that same string and the same Crypted
                    // setting.
                    if (Crypted)
                        Aux = Seguridad.Encriptador.Encripta(Aux, "Encriptacion Para Propiedad");
                    Ficha.WriteLine(Aux);
                }
            }
            Ficha.Close();
        }
        /// <summary>
        /// Se encarga de leer las propiedades que se tienen en el archivo FileName ubicado en Path, en caso de que exista.
        /// </summary>
        public void LoadData()
        {
            // Clearing first means a missing file leaves the component empty rather than keeping
            // the old entries.
            Properties.Clear();
            this.Values.Clear();
            if (File.Exists(this.Path + this.FileName))
            {
                string Aux;
                string[] Divide;

                StreamReader Ficha = new StreamReader(this.Path + this.FileName);
                Aux = Ficha.ReadLine();
                if (Crypted)
                    Aux = Seguridad.Encriptador.Desencripta(Aux, "Encriptacion Para Propiedad");
                while (Aux != null) 
                {
                    // Everything after the first '|' is the value, so "a|b|c" reloads as name "a"
                    // and value "b|c". Entries are added without a duplicate check, so a repeated
                    // name in the file yields two entries, and GetValue returns the first.
                    Divide = Aux.Split(new char[] { '|' }, 2);
                    this.Properties.Add(Divide[0]);
                    
                    if (Divide.Length >= 2)
                        this.Values.Add(Divide[1]);
                    else
                        this.Values.Add("");

                    Aux = Ficha.ReadLine();
                    // ReadLine returns null at end of file. This check keeps null from reaching
                    // the decryptor, and the null then ends the loop.
                    if (Crypted && Aux != null)
                        Aux = Seguridad.Encriptador.Desencripta(Aux, "Encriptacion Para Propiedad");
                }
                Ficha.Close();
            }
        }
    }
}
