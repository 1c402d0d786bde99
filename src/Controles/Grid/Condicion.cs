/*
 * Describes and evaluates row conditions for a grid. A Condicion holds which field indexes to
 * compare, whether the test is textual or numeric, the comparator, case sensitivity and up to two
 * comparison values, and Actuar applies that test to a field value passed in along with the values
 * to compare against. CondicionMarcado adds a colour preset and returns background and letter
 * colours when its test passes. ConvertidorCondicionesMarcado gives a marking condition a one-line
 * caption. ToString on both classes turns the stored settings into a Spanish sentence, and Equals
 * compares two conditions setting by setting.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Expandable converter whose string form states only whether a marking condition is textual or
    /// numeric; any Categoria other than Texto is labelled Numerica, and every other value or
    /// target type goes to the base converter.
    /// </summary>
    internal class ConvertidorCondicionesMarcado : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CondicionMarcado)
            {
                CondicionMarcado condicion = (CondicionMarcado)value;
                return "Condicion de Marcado: " + (condicion.Categoria == TipoCondicion.Texto ? "Textual" : "Numerica");
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Implements IComponent so an instance can be placed in a component site, while
    /// DesignTimeVisible(false) keeps it hidden in designers.
    /// </summary>
    [TypeConverter(typeof(ConvertidorCondiciones))]
    [DesignTimeVisible(false)]
    public class Condicion : System.ComponentModel.IComponent,IDisposable
    {
		/// <summary>
		/// The stored comparison values are what ToString prints, but Actuar compares against the
		/// values passed to it and reads these only to decide whether to parse.
		/// </summary>
		private string _ValorComparacion1;
		private string _ValorComparacion2;
		/// <summary>
		/// Has no initializer, so the parameterless constructor leaves it at the enum's default
		/// value.
		/// </summary>
		private ComparadoresTexto _ComparadorTexto;
		/// <summary>
		/// A null argument or one that is not a Condicion throws inside the try and ends as false.
		/// Only the comparator of the matching category is checked, so two numeric conditions that
		/// differ only in ComparacionTexto are equal. Value strings use ordinal string equality, so
		/// null and empty count as different.
		/// </summary>
		public override bool Equals(object obj)
        {
            try
            {
			    Condicion cond = (Condicion)obj;
			    if(cond.CampoAComparar != CampoAComparar)
				    return false;
			    if(cond.CampoComparador1 != CampoComparador1)
				    return false;
			    if(cond.CampoComparador2 != CampoComparador2)
				    return false;
			    if(cond.Categoria != Categoria)
				    return false;
			    if(cond.Categoria == TipoCondicion.Numerica)
			    {
				    if(cond.ComparacionNumerica != ComparacionNumerica)
					    return false;
			    }
			    if(cond.Categoria == TipoCondicion.Texto)
			    {
				    if(cond.ComparacionTexto != ComparacionTexto)
					    return false;
			    }
			    if(cond.SensibilidadMayusculas != SensibilidadMayusculas)
				    return false;
			    if(cond.ValorComparacion1 != ValorComparacion1)
				    return false;
			    if(cond.ValorComparacion2 != ValorComparacion2)
				    return false;
			    return true;
		    
            }
            catch(Exception)
            {
                return false;
            }
        }		
		/// <summary>
		/// These initializers are the defaults the parameterless constructor keeps: field 0, both
		/// comparator fields -1, numeric category, equality test and case-insensitive matching.
		/// </summary>
		int _CampoAComparar = 0;
        int _CampoComparador1 = -1;
        int _CampoComparador2 = -1;
		TipoCondicion _TipoCondicion = TipoCondicion.Numerica;
		ComparadoresNumericos _ComparadorNumerico = ComparadoresNumericos.Igual;
		bool _SensibleMayusculas = false;

        /// <summary>
        /// Sets every setting, including both comparison values.
        /// </summary>
        public Condicion(int campoAComparar, int campoComparador1, int campoComparador2, ComparadoresNumericos comparadorNumerico, ComparadoresTexto comparadorTexto, bool sensibleMayusculas, TipoCondicion tipoCondicion, string valorcomparacion1, string valorcomparacion2)
        {
            _CampoAComparar = campoAComparar;
            _CampoComparador1 = campoComparador1;
            _CampoComparador2 = campoComparador2;
            _ComparadorNumerico = comparadorNumerico;
            _ComparadorTexto = comparadorTexto;
            _SensibleMayusculas = sensibleMayusculas;
            _TipoCondicion = tipoCondicion;
            _ValorComparacion1 = valorcomparacion1;
            _ValorComparacion2 = valorcomparacion2;
        }

        /// <summary>
        /// Same as the full constructor but leaves both comparison values null, so ToString prints
        /// them as empty and Actuar's numeric path parses only the values passed to it.
        /// </summary>
        public Condicion(int campoAComparar, int campoComparador1, int campoComparador2, ComparadoresNumericos comparadorNumerico, ComparadoresTexto comparadorTexto, bool sensibleMayusculas, TipoCondicion tipoCondicion)
        {
            _CampoAComparar = campoAComparar;
            _CampoComparador1 = campoComparador1;
            _CampoComparador2 = campoComparador2;
            _ComparadorNumerico = comparadorNumerico;
            _ComparadorTexto = comparadorTexto;
            _SensibleMayusculas = sensibleMayusculas;
            _TipoCondicion = tipoCondicion;
        }
        
        public Condicion()
        {
        }

        public int CampoComparador2
        {
            get { return _CampoComparador2; }
            set { _CampoComparador2 = value; }
        }

        public int CampoComparador1
        {
            get { return _CampoComparador1; }
            set { _CampoComparador1 = value; }
        }
        public int CampoAComparar
        {
            get { return _CampoAComparar; }
            set { _CampoAComparar = value; }
        }

        public TipoCondicion Categoria
        {
            get { return _TipoCondicion; }
            set { _TipoCondicion = value; }
        }

        public ComparadoresNumericos ComparacionNumerica
        {
            get { return _ComparadorNumerico; }
            set { _ComparadorNumerico = value; }
        }

        public ComparadoresTexto ComparacionTexto
        {
            get { return _ComparadorTexto; }
            set { _ComparadorTexto = value; }
        }

        public bool SensibilidadMayusculas
        {
            get { return _SensibleMayusculas; }
            set { _SensibleMayusculas = value; }
        }

        public string ValorComparacion1
        {
            get { return _ValorComparacion1; }
            set { _ValorComparacion1 = value; }
        }

        public string ValorComparacion2
        {
            get { return _ValorComparacion2; }
            set { _ValorComparacion2 = value; }
        }

        /// <summary>
        /// Returns false for a null or empty field value before anything else. A Texto condition is
        /// decided entirely by the inner switch, which returns in every case, so the numeric code
        /// below runs for any other category.
        /// </summary>
        public virtual bool Actuar(string ValorCampo, string VComparacion1, string VComparacion2)
        {
            if (String.IsNullOrEmpty(ValorCampo))
                return false;
            //Para comparacion textual
            switch (_TipoCondicion)
            {
                
                case TipoCondicion.Texto:
                    switch (_ComparadorTexto)
                    {
                        
                        // StartsWith and EndsWith receive ignoreCase as the inverse of the
                        // case-sensitivity flag and a null culture, which means the current
                        // culture is used.
                        case ComparadoresTexto.EmpiezaCon:
                            return ValorCampo.StartsWith(VComparacion1, !_SensibleMayusculas, null);
                        case ComparadoresTexto.NoEmpiezaCon:
                            return !ValorCampo.StartsWith(VComparacion1, !_SensibleMayusculas,null);
                        case ComparadoresTexto.TerminaCon:
                            return ValorCampo.EndsWith(VComparacion1, !_SensibleMayusculas, null);
                        case ComparadoresTexto.NoTerminaCon:
                            return !ValorCampo.EndsWith(VComparacion1, !_SensibleMayusculas, null);
                        case ComparadoresTexto.Diferente:
                            return !ValorCampo.Equals(VComparacion1, _SensibleMayusculas ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
                        // Case-insensitive containment lowercases both sides with the current
                        // culture, so "ABC" containing "b" gives true.
                        case ComparadoresTexto.Contiene:
                            if (!_SensibleMayusculas)
                                return ValorCampo.ToLower().Contains(VComparacion1.ToLower());
                            else
                                return ValorCampo.Contains(VComparacion1);
                        case ComparadoresTexto.NoContiene:
                            if (!_SensibleMayusculas)
                                return !ValorCampo.ToLower().Contains(VComparacion1.ToLower());
                            else
                                return !ValorCampo.Contains(VComparacion1);
                        // Igual and any comparator not listed above land here: culture-aware
                        // equality that ignores case unless the condition is case-sensitive.
                        default:
                            return ValorCampo.Equals(VComparacion1, _SensibleMayusculas ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
                    }
            }
            //Si es numerica
            float originalvar, auxvar;
            // The second value is optional, so auxvar2 starts at 0 and stays 0 when neither second
            // value is present.
            float auxvar2=0;
            // Parse failures are not reported: float.TryParse sets its output to 0, so a field
            // value of "abc" compares as 0. The else branch repeats the guard at the top of the
            // method.
            if (!String.IsNullOrEmpty(ValorCampo))
                float.TryParse(ValorCampo, out originalvar);
            else
                return false;
            // The stored value and the argument only decide whether parsing happens; either way
            // the number comes from VComparacion1, and if both are empty the condition is false.
            // If only the stored value is set and the argument is null, parsing fails and auxvar
            // becomes 0.
            if (!String.IsNullOrEmpty(_ValorComparacion1))
                float.TryParse(VComparacion1, out auxvar);
            else if (!String.IsNullOrEmpty(VComparacion1))
            {
                float.TryParse(VComparacion1, out auxvar);
            }
            else return false;

            // Same rule for the upper bound, except that when both are empty it keeps 0 instead of
            // returning false.
            if (!String.IsNullOrEmpty(_ValorComparacion2))
                float.TryParse(VComparacion2, out auxvar2);
            else if (!String.IsNullOrEmpty(VComparacion2))
            {
                float.TryParse(VComparacion2, out auxvar2);
            }


            // Values parsed with the current culture are compared as exact floats; Igual and any
            // unlisted comparator take the default branch.
            switch (_ComparadorNumerico)
            {
                case ComparadoresNumericos.Mayor:
                    return originalvar > auxvar;
                case ComparadoresNumericos.MayorIgual:
                    return originalvar >= auxvar;
                case ComparadoresNumericos.MenorIgual:
                    return originalvar <= auxvar;
                case ComparadoresNumericos.Menor:
                    return originalvar < auxvar;
                case ComparadoresNumericos.Diferente:
                    return !(originalvar == auxvar);
                // Inclusive range: field "5" with values "3" and "7" gives 5 >= 3 and 7 >= 5, so
                // true. With no second value the upper bound is 0.
                case ComparadoresNumericos.Entre:
                    return (originalvar >= auxvar) && (auxvar2 >= originalvar);
                default:
                    return auxvar == originalvar;
            }
        }

        /// <summary>
        /// Describes the stored settings, not any values passed to Actuar, and null values print as
        /// empty. For example, a numeric Entre condition with values 10 and 20 reads "Si: Valor
        /// Entre 10 y 20 entonces muestra el registro".
        /// </summary>
        public override string ToString()
        {
            string valor = "";
            switch (Categoria)
            {
                case TipoCondicion.Texto:
                    switch (ComparacionTexto)
                    {
                        case ComparadoresTexto.EmpiezaCon:
                            valor = string.Format("Empieza con \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.NoEmpiezaCon:
                            valor = string.Format("No Empieza con \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.TerminaCon:
                            valor = string.Format("Termina con \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.NoTerminaCon:
                            valor = string.Format("No Termina con \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.Igual:
                            valor = string.Format("Exactamente Igual a \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.Diferente:
                            valor = string.Format("Diferente de \"{0}\"", _ValorComparacion1);
                            break;
                        case ComparadoresTexto.Contiene:
                            valor = string.Format("Contiene la Cadena:\"{0}\"", _ValorComparacion1);
                            break;
                        // NoContiene shares its wording with any unlisted text comparator.
                        case ComparadoresTexto.NoContiene:
                        default:
                            valor = string.Format("No Contiene la Cadena:\"{0}\"", _ValorComparacion1);
                            break;
                    }
                    break;
                // Any category other than Texto is described as numeric, matching how Actuar
                // treats it.
                case TipoCondicion.Numerica:
                default:
                    switch (ComparacionNumerica)
                    {
                        case ComparadoresNumericos.Mayor:
                            valor = string.Format("Mayor que {0}", _ValorComparacion1);
                            break;
                        case ComparadoresNumericos.MayorIgual:
                            valor = string.Format("Mayor o Igual que {0}", _ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Igual:
                            valor = string.Format("Igual a {0}", _ValorComparacion1);
                            break;
                        case ComparadoresNumericos.MenorIgual:
                            valor = string.Format("Menor o Igual que {0}", _ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Menor:
                            valor = string.Format("Menor que {0}", _ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Entre:
                            valor = string.Format("Valor Entre {0} y {1}", _ValorComparacion1,_ValorComparacion2);
                            break;
                        // Diferente and any unlisted numeric comparator are both worded as
                        // "Diferente de".
                        default:
                            valor = string.Format("Diferente de {0}", _ValorComparacion1);
                            break;
                    }
                    break;
            }
            return string.Format("Si: {0} entonces muestra el registro", valor);
        }

        #region IDisposable Members

        /// <summary>
        /// Sets both field indexes to -1 and both values to empty, which differs from the
        /// constructor default of 0 for CampoAComparar. Category, comparators and the case flag are
        /// left as they were. It then raises Disposed with null event data if there are
        /// subscribers, and each further call raises it again.
        /// </summary>
        public void Dispose()
        {
            _CampoAComparar = -1;
            _CampoComparador1 = -1;
            _CampoComparador2 = -1;
            _ValorComparacion1 = "";
            _ValorComparacion2 = "";
			if(Disposed != null)
				Disposed(this,null);
        }

        #endregion

        #region IComponent Members
        /// <summary>
        /// Site is stored only to satisfy IComponent, and no other member here uses it;
        /// Browsable(false) hides it from property grids.
        /// </summary>
        ISite _thisSite;
		[Browsable(false)]
        public System.ComponentModel.ISite Site
        {
            get
            {
                return _thisSite;
            }
            set
            {
                _thisSite = value;
            }
        }

        public event System.EventHandler Disposed;

        #endregion
    }

    /// <summary>
    /// A condition that also carries colours: when its test passes, the overloaded Actuar reports a
    /// preset pair chosen by FormatoRegistro, or the stored Fondo and Letra for Especial.
    /// </summary>
    [DesignTimeVisible(false)]
    [TypeConverter(typeof(ConvertidorCondicionesMarcado))]
	public class CondicionMarcado:Condicion
	{
		private Formato _formatoRegistro;
		private Color _fondo;
		private Color _letra;

		public Formato FormatoRegistro
		{
			get{return _formatoRegistro;}
			set{_formatoRegistro=value;}
		}
		public Color Fondo
		{
			get{return _fondo;}
			set{_fondo=value;}
		}
		public Color Letra
		{
			get{return _letra;}
			set{_letra=value;}
		}
		/// <summary>
		/// Starts with a white background, black letters and the Default preset, on top of the base
		/// condition's defaults.
		/// </summary>
		public CondicionMarcado():base()
		{
			_fondo=Color.White;
			_letra=Color.Black;
			_formatoRegistro=Formato.Default;
		}
		
		/// <summary>
		/// This is an overload, not an override: it runs the inherited three-value test and also
		/// returns colours. Both outputs start as the stored Fondo and Letra, so a failing test
		/// still returns those, and only a passing test switches to the preset; for example,
		/// Amarillo gives a Yellow background with Navy letters.
		/// </summary>
		public bool Actuar(string ValorCampo, string ValorComparacion1, string ValorComparacion2, out Color Fon, out Color Let)
		{
			bool actuar = base.Actuar(ValorCampo,ValorComparacion1,ValorComparacion2);
			Fon = _fondo;
			Let = _letra;
			
			if(actuar)
			{
				switch(_formatoRegistro)
				{
					case Formato.Default:
						Fon = Color.White;
						Let = Color.Black;
						break;
					case Formato.Azul:
						Fon = Color.Blue;
						Let = Color.White;
						break;
					case Formato.AzulClaro:
						Fon = Color.LightBlue;
						Let = Color.Black;
						break;
					case Formato.Verde:
						Fon = Color.Green;
						Let = Color.Black;
						break;
					case Formato.Cafe:
						Fon = Color.Brown;
						Let = Color.White;
						break;
					case Formato.Naranja:
						Fon = Color.Orange;
						Let = Color.White;
						break;
					case Formato.Violeta:
						Fon = Color.Violet;
						Let = Color.White;
						break;
					case Formato.Rojo:
						Fon = Color.Red;
						Let = Color.White;
						break;
					case Formato.Negro:
						Fon = Color.Black;
						Let = Color.White;
						break;
					case Formato.Amarillo:
						Fon = Color.Yellow;
						Let = Color.Navy;
						break;
					case Formato.VerdeClaro:
						Fon = Color.LightGreen;
						Let = Color.DarkBlue;
						break;
					// Especial and any unlisted preset keep the stored colours.
					case Formato.Especial:
					default:
						Fon = _fondo;
						Let = _letra;
						break;
				}
			}
		
			return actuar;
		}

		/// <summary>
		/// Uses the same wording as the base ToString but reads the values through the properties
		/// and ends with the stored Fondo and Letra. Those colours are shown even when
		/// FormatoRegistro selects a preset that Actuar would apply instead.
		/// </summary>
		public override string ToString()
		{
			string valor = "";
            switch (Categoria)
            {
                case TipoCondicion.Texto:
                    switch (ComparacionTexto)
                    {
                        case ComparadoresTexto.EmpiezaCon:
                            valor = string.Format("Empieza con \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.NoEmpiezaCon:
                            valor = string.Format("No Empieza con \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.TerminaCon:
                            valor = string.Format("Termina con \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.NoTerminaCon:
                            valor = string.Format("No Termina con \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.Igual:
                            valor = string.Format("Exactamente Igual a \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.Diferente:
                            valor = string.Format("Diferente de \"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.Contiene:
                            valor = string.Format("Contiene la Cadena:\"{0}\"", ValorComparacion1);
                            break;
                        case ComparadoresTexto.NoContiene:
                        default:
                            valor = string.Format("No Contiene la Cadena:\"{0}\"", ValorComparacion1);
                            break;
                    }
                    break;
                case TipoCondicion.Numerica:
                default:
                    switch (ComparacionNumerica)
                    {
                        case ComparadoresNumericos.Mayor:
                            valor = string.Format("Mayor que {0}", ValorComparacion1);
                            break;
                        case ComparadoresNumericos.MayorIgual:
                            valor = string.Format("Mayor o Igual que {0}", ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Igual:
                            valor = string.Format("Igual a {0}", ValorComparacion1);
                            break;
                        case ComparadoresNumericos.MenorIgual:
                            valor = string.Format("Menor o Igual que {0}", ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Menor:
                            valor = string.Format("Menor que {0}", ValorComparacion1);
                            break;
                        case ComparadoresNumericos.Entre:
                            valor = string.Format("Valor Entre {0} y {1}", ValorComparacion1, ValorComparacion2);
                            break;
                        default:
                            valor = string.Format("Diferente de {0}", ValorComparacion1);
                            break;
                    }
                    break;
            }
			return string.Format("Si: {0} entonces fondo:{1} y letra:{2}",valor,_fondo.ToString(),_letra.ToString());
		}
	}
}
