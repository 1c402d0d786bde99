using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace BelneTra.Controles
{
    /// <summary>
    /// Ayuda a validar algunos controles del formulario en el que se este usando, este componente depende de un formulario padre que le designa
    /// los controles a validar, para ello te valdras del parámetro Tag de los controles del formulario.
    /// El parametro Tag se utilizo debido a que no requiere herencia ni interaccion del control a verificar
    /// </summary>
    public class ValidadorDeFormularios : Component
    {
        /// <summary>
        /// Indice Numerico Unico, designa una Operacion
        /// </summary>
        public static string NumericKey = "Este Campo|IUD|IUD";
        /// <summary>
        /// Indice Ordinario que se basa en el tag de cada Componente
        /// </summary>
        public static string Key = "Este Campo|IUD";

        /// <summary>
        /// This is the form that the one-argument overloads check. While it is null, every check
        /// returns true without examining anything.
        /// </summary>
        Form _Dad = null;
        /// <summary>
        /// One ErrorProvider serves every check. Each pass clears a control's message before
        /// rechecking it, so a later pass overwrites what an earlier pass set on the same control.
        /// </summary>
        private System.Windows.Forms.ErrorProvider ErrorSender;
        private System.ComponentModel.IContainer components = null;

        public ValidadorDeFormularios()
        {
            // Creates ErrorSender, so IconoError and the checks work with either constructor.
            InitializeComponent();
        }
        
        /// <summary>
        /// Adding itself to the designer's container lets the form dispose this component along
        /// with its ErrorProvider.
        /// </summary>
        public ValidadorDeFormularios(System.ComponentModel.IContainer container)
        {
            //Required For Windows.Forms Class Composition Designer support
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Indica el Formulario donde se realizaran las validaciones
        /// </summary>
        public Form Dad
        {
            get { return (_Dad); }
            set { _Dad = value; }
        }
        /// <summary>
        /// Indica el Icono a usar para las advertencias de validaciones
        /// </summary>
        public System.Drawing.Icon IconoError
        {
            get { return (ErrorSender.Icon); }
            set { ErrorSender.Icon = value; }
        }

        /// <summary>
        /// Order matters: required fields first, then integers, then decimals, stopping at the
        /// first pass that fails. Each pass clears the messages on the TextBoxes it visits, so
        /// stopping early keeps the earlier messages on screen. Returns true only when all three
        /// passes succeed.
        /// </summary>
        public bool ValidateForm(Operation oper)
        { 
            if (ValidateNotNull(oper))
                if (ValidateInteger(oper))
                    if (ValidateFloating(oper))
                        return true;
            return false;
        }
        public bool ValidateNotNull(Operation oper)
        {
            return ValidateNotNull(oper, Dad);
        }
        /// <summary>
        /// Tag layout read here is "Label|Ops", where Ops holds any of I, U and D. The tag is
        /// upper-cased first, so "Nombre|iu" also works. Example: Tag "Nombre|IU" with blank text
        /// fails on Insert and Update with "NOMBRE es un dato obligatorio..." and is ignored on
        /// Delete. Controls with no Tag, or with a one-part Tag, are skipped.
        /// </summary>
        public bool ValidateNotNull(Operation oper, Control Contenedor)
        {
            string Val = "";                                    // Todos los controles del usuario deberan tener su Tag parameter como minimo así:
                                                                // Este Campo|IUD|ISI|ISF|... donde IUD representan Operaciones a validar
            string[] Partes;                                    // Insert Update Delete respectivamente
            // A single failing control makes the result false, but scanning goes on so every
            // invalid control gets its own message.
            bool Band = true;                                   // ISI, ISF, etc. Indican seguido de la letra I iven, S=String, F=Float para el tipo
                                                                // de dato que se validara Text.ToString().Trim().Length != 0

            // Si el contenedor es Null no hay ningun control para verificar entonces Sale y Devuelve Verdadero
            if (Contenedor == null || Contenedor.Controls.Count == 0)
                return true;

            // Pregunta que tipo de validacion se quiere hacer, Insercion?,Actualizacion?,Eliminacion?,
            switch (oper)
            {
                // Validacion de campos para Insercion
                case Operation.Insert:
                    // This letter is searched for in the operations part of each Tag.
                    Val = "I";
                    break;
                // Validacion de campos para Actualizacion
                case Operation.Update:
                    Val = "U";
                    break;
                // Validacion de campos para Eliminacion
                case Operation.Delete:
                    Val = "D";
                    break;
            }

            // Recorre a todos los controles
            int Total = Contenedor.Controls.Count;
            TextBox Temporal;
            ComboBox TemporalCombo;
            ListBox TemporalList;
            // Every loop here runs from the last control back and the later ones recount, because
            // under Mono the ErrorProvider inserts its icon window just after the control it marks.
            for (int ind = Total - 1; ind >= 0; ind--)
            {
                // Si el control es un Contenedor llama al metodo recursivo y continua (Busca a los controles)
                try
                {
                    // Every control that holds others, such as a UserControl, GroupBox, Panel or
                    // TabPage, is searched recursively. Any other control falls through to the
                    // TextBox test.
                    Control Temp1 = Contenedor.Controls[ind];
                    if (Temp1.HasChildren)
                    {
                        if (!ValidateNotNull(oper, Temp1))
                            Band = false;
                        continue;
                    }
                } catch(Exception e)
                {
                    // Siguiente Opcion
                }

                // Si es textBox
                try
                {
                    // Any control that is not a TextBox throws here, and the catch skips it.
                    Temporal = (TextBox)Contenedor.Controls[ind];
                    // Limpia Mensaje de Error Anterior
                    ErrorSender.SetError(Temporal,"");

                    // Obten el Tag
                    string Valores = Temporal.Tag.ToString().ToUpper();
                    
                    // Divide el Tag Nombre|OperacionesParaObligatorio, Nombre|IUD
                    
                    Partes = Valores.Split('|');

                    // Si no existen elementos en el arreglo del Tag
                    if (Partes.Length < 2)
                        continue;

                    string IUD = Partes[1];
                    
                    // Comparacion de las 3 Operaciones I | U | D
                    for(int valid = 0; valid < IUD.Length; valid++)
                    {
                        // Si en el Tag existe para validar la operacion en la que se esta
                        if (IUD.Contains(Val))
                        {
                            // Verifica que el TextBox este lleno
                            if (Temporal.Text.Trim() == "") 
                            {
                                // Si esta vacio... echale el error
                                ErrorSender.SetError(Temporal, Partes[0] + " es un dato obligatorio, introduzca valor");
                                Band = false;
                            }
                         }
                    }
                }
                // No era un TextBox por lo tanto Continua....
                catch (Exception e)
                { }
            }

            // ComboBoxes and ListBoxes are handled in separate loops without recursion, so a
            // nested container is entered only once, by the first loop.
            for (int ind = Contenedor.Controls.Count - 1; ind >= 0; ind--)
            {
                // Si es un ComboBox
                try
                {
                    // A ComboBox counts as filled when its Text is not blank, whether the text was
                    // typed or picked from the list.
                    TemporalCombo = (ComboBox)Contenedor.Controls[ind];
                    // Limpia Mensaje de Error Anterior
                    ErrorSender.SetError(TemporalCombo, "");

                    // Obten el Tag
                    string Valores = TemporalCombo.Tag.ToString().ToUpper();

                    // Divide el Tag Nombre|OperacionesParaObligatorio, Nombre|IUD

                    Partes = Valores.Split('|');

                    // Si no existen elementos en el arreglo del Tag
                    if (Partes.Length < 2)
                        continue;

                    string IUD = Partes[1];

                    // Comparacion de las 3 Operaciones I | U | D
                    for (int valid = 0; valid < IUD.Length; valid++)
                    {
                        // Si en el Tag existe para validar la operacion en la que se esta
                        if (IUD.Contains(Val))
                        {
                            // Verifica que el ComboBox este lleno
                            if (TemporalCombo.Text.Trim() == "")
                            {
                                // Si esta vacio... echale el error
                                ErrorSender.SetError(TemporalCombo, Partes[0] + " es un dato obligatorio, seleccione/introduzca valor");
                                Band = false;
                            }
                        }
                    }
                }
                // No era un ComboBox por lo tanto Continua....
                catch (Exception e)
                { }
            }

            for (int ind = Contenedor.Controls.Count - 1; ind >= 0; ind--)
            {
                // Si es un ListBox
                try
                {
                    // A ListBox counts as filled only when an item is selected. Its Text is never
                    // looked at.
                    TemporalList = (ListBox)Contenedor.Controls[ind];
                    // Limpia Mensaje de Error Anterior
                    ErrorSender.SetError(TemporalList, "");

                    // Obten el Tag
                    string Valores = TemporalList.Tag.ToString().ToUpper();

                    // Divide el Tag Nombre|OperacionesParaObligatorio, Nombre|IUD

                    Partes = Valores.Split('|');

                    // Si no existen elementos en el arreglo del Tag
                    if (Partes.Length < 2)
                        continue;

                    string IUD = Partes[1];

                    // Comparacion de las 3 Operaciones I | U | D
                    for (int valid = 0; valid < IUD.Length; valid++)
                    {
                        // Si en el Tag existe para validar la operacion en la que se esta
                        if (IUD.Contains(Val))
                        {
                            // Verifica que el ListBox tenga una seleccion
                            if (TemporalList.SelectedIndex < 0)
                            {
                                // Si esta vacio... echale el error
                                ErrorSender.SetError(TemporalList, Partes[0] + " es un dato obligatorio, seleccione valor");
                                Band = false;
                            }
                        }
                    }
                }
                // No era un ListBox por lo tanto Continua....
                catch (Exception e)
                { }
            }
            return Band;
        }

        public bool ValidateInteger(Operation oper)
        {
            return ValidateInteger(oper, Dad);
        }
        /// <summary>
        /// Tag layout is "Label|Ops|IntOps|FloatOps". The third part lists the operations for which
        /// the text must parse as an int. Tags with fewer than three parts are skipped.
        /// </summary>
        public bool ValidateInteger(Operation oper, Control Contenedor)
        {
            string[] Partes;                                    // Insert Update Delete respectivamente
            bool Band = true;                                   // ISI, ISF, etc. Indican seguido de la letra I iven, S=String, F=Float para el tipo
            string Val = "";
                                                                // de dato que se validara Text.ToString().Trim().Length != 0
            // Pregunta que tipo de validacion se quiere hacer, Insercion?,Actualizacion?,Eliminacion?,
            switch (oper)
            {
                // Validacion de campos para Insercion
                case Operation.Insert:
                    Val = "I";
                    break;
                // Validacion de campos para Actualizacion
                case Operation.Update:
                    Val = "U";
                    break;
                // Validacion de campos para Eliminacion
                case Operation.Delete:
                    Val = "D";
                    break;
            }

            // Si el contenedor es Null no hay ningun control para verificar entonces Sale y Devuelve Verdadero
            if (Contenedor == null || Contenedor.Controls.Count == 0)
                return true;
            
            // Recorre a todos los controles
            int Total = Contenedor.Controls.Count;
            TextBox Temporal;
            int Dummy;
            for (int ind = Total - 1; ind >= 0; ind--)
            {
                // Si el control es un Contenedor llama al metodo recursivo y continua (Busca a los controles)
                try
                {
                    Control Temp1 = Contenedor.Controls[ind];
                    if (Temp1.HasChildren)
                    {
                        if (!ValidateInteger(oper, Temp1))
                            Band = false;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    // Siguiente Opcion
                }

                // Si el Control es un TextBox
                try
                {
                    Temporal = (TextBox)Contenedor.Controls[ind];
                    // Limpia Mensaje de Error Anterior
                    ErrorSender.SetError(Temporal, "");

                    // Obten el Parametro Tag (TextFieldName|OperationsToValidate|IntegerNumber|FloatNumber)
                    string Valores = Temporal.Tag.ToString().ToUpper();

                    // Divide el Tag Nombre|OperacionesParaObligatorio, Nombre|IUD, Nombre|IUD|III|FFF

                    Partes = Valores.Split('|');

                    // Si son pocos elementos no valides
                    if (Partes.Length < 3)
                        continue;

                    // Blank text fails int.TryParse, so a field checked here is effectively
                    // required as well. " 42" and "-7" pass. "4.5", "1,000" and "3000000000"
                    // (beyond Int32) fail.
                    string IUD = Partes[2];

                    // Comparacion de las 3 Operaciones I | U | D
                    for (int valid = 0; valid < IUD.Length; valid++)
                    {
                        // Si en el Tag existe para validar la operacion en la que se esta
                        if (IUD.Contains(Val))
                        {
                            // Verifica que el TextBox tenga un numero entero
                            if (int.TryParse(Temporal.Text, out Dummy))
                                continue;
                            else
                            {
                                // Si no es valido... echale el error
                                ErrorSender.SetError(Temporal, Partes[0] + " debe estar en formato numerico y sin punto decimal, revise el formato del campo");
                                Band = false;
                            }
                        }
                    }
                }
                // No era un TextBox por lo tanto Continua....
                catch (Exception e)
                { }
            }
            return Band;
        }

        public bool ValidateFloating(Operation oper)
        {
            return ValidateFloating(oper, Dad);
        }
        /// <summary>
        /// Uses the same Tag layout, where the fourth part lists the operations for which the text
        /// must parse as a float.
        /// </summary>
        public bool ValidateFloating(Operation oper, Control Contenedor)
        {
            string[] Partes;                                    // Insert Update Delete respectivamente
            bool Band = true;                                   // ISI, ISF, etc. Indican seguido de la letra I iven, S=String, F=Float para el tipo
            string Val = "";
                                                                // de dato que se validara Text.ToString().Trim().Length != 0
            // Pregunta que tipo de validacion se quiere hacer, Insercion?,Actualizacion?,Eliminacion?,
            switch (oper)
            {
                // Validacion de campos para Insercion
                case Operation.Insert:
                    Val = "I";
                    break;
                // Validacion de campos para Actualizacion
                case Operation.Update:
                    Val = "U";
                    break;
                // Validacion de campos para Eliminacion
                case Operation.Delete:
                    Val = "D";
                    break;
            }

            // Si el contenedor es Null no hay ningun control para verificar entonces Sale y Devuelve Verdadero
            if (Contenedor == null || Contenedor.Controls.Count == 0)
                return true;

            // Recorre a todos los controles
            int Total = Contenedor.Controls.Count;
            TextBox Temporal;
            // float.TryParse follows the current culture and allows thousands separators. Under a
            // culture that uses '.' for decimals, "3.5" reads as 3.5, and "3,5" also passes but
            // reads as 35. Blank text fails, so a checked field is required too.
            float Dummy;
            for (int ind = Total - 1; ind >= 0; ind--)
            {
                // Si el control es un Contenedor llama al metodo recursivo y continua (Busca a los controles)
                try
                {
                    Control Temp1 = Contenedor.Controls[ind];
                    if (Temp1.HasChildren)
                    {
                        if (!ValidateFloating(oper, Temp1))
                            Band = false;
                        continue;
                    }
                }
                catch (Exception e)
                {
                    // Siguiente Opcion
                }

                // Si el Control es un TextBox
                try
                {
                    Temporal = (TextBox)Contenedor.Controls[ind];
                    // Limpia Mensaje de Error Anterior
                    ErrorSender.SetError(Temporal, "");

                    // Obten el Parametro Tag (TextFieldName|OperationsToValidate|IntegerNumber|FloatNumber)
                    string Valores = Temporal.Tag.ToString().ToUpper();

                    // Divide el Tag Nombre|OperacionesParaObligatorio, Nombre|IUD, Nombre|IUD|III|FFF

                    Partes = Valores.Split('|');

                    // Si son pocos elementos no valides
                    if (Partes.Length < 4)
                        continue;

                    string IUD = Partes[3];

                    // Comparacion de las 3 Operaciones I | U | D
                    for (int valid = 0; valid < IUD.Length; valid++)
                    {
                        // Si en el Tag existe para validar la operacion en la que se esta
                        if (IUD.Contains(Val))
                        {
                            // Verifica que el TextBox tenga un numero
                            if (float.TryParse(Temporal.Text, out Dummy))
                                continue;
                            else
                            {
                                // Si no es valido... echale el error
                                ErrorSender.SetError(Temporal, Partes[0] + " debe estar en formato numerico(acepta punto decimal), revise el formato del campo");
                                Band = false;
                            }
                        }
                    }
                }
                // No era un TextBox por lo tanto Continua....
                catch (Exception e)
                { }
            }
            return Band;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns ErrorSender, so ErrorSender is disposed along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidadorDeFormularios));
            this.ErrorSender = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ErrorSender)).BeginInit();
            this.ErrorSender.Icon = ((System.Drawing.Icon)(resources.GetObject("ErrorSender.Icon")));
            ((System.ComponentModel.ISupportInitialize)(this.ErrorSender)).EndInit();
        }
    }
}
