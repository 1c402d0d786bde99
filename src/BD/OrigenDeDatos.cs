using System;
using Microsoft.Data.ConnectionUI;
using System.Windows.Forms;
using System.IO;
using BelneTra.Seguridad;



namespace BelneTra.BD
{
	/// <summary>
	/// Descripción breve de OrigenDeDatos.
	/// </summary>
	public class OrigenDeDatos
	{
		private string _Proveedor;
		private string _CadenaDeConexion;

		/// <summary>
		/// Contiene el Proveedor correspondiente
		/// </summary>
		public string Proveedor
		{
			get
			{
				return _Proveedor;
			}
			set
			{
				_Proveedor=value;
			}
		}
		/// <summary>
		/// Contiene la Cadena de Conexión de la Base de Datos correspondiente
		/// </summary>
		public string CadenaDeConexion
		{
			get
			{
				return _CadenaDeConexion;
			}
			set
			{
				_CadenaDeConexion=value;
			}
		}
		public OrigenDeDatos()
		{
		}
		public OrigenDeDatos(string Proveedor,string CadenaDeConexion)
		{
			this._Proveedor=Proveedor;
			this._CadenaDeConexion=CadenaDeConexion;
		}

		/// <summary>
		/// Muestra la ventana de diálogo para configuración de la cadena de
		/// conexión a la Base de Datos
		/// </summary>
		/// <returns>Instancia de la clase, con la información contendia,
		/// null si fué cancelada la ventana.</returns>
		public static OrigenDeDatos ObtenOrigenDeDatos()
		{

			DataConnectionDialog  Cd= new DataConnectionDialog ();

			// Add SQL Server.
			Cd.DataSources.Add(DataSource.SqlDataSource);
			Cd.DataSources.Add(DataSource.SqlFileDataSource);
			Cd.DataSources.Add(DataSource.OracleDataSource);
			Cd.DataSources.Add(DataSource.AccessDataSource);
			Cd.DataSources.Add(DataSource.OdbcDataSource);
			// Add the option to create a connection using the OleDB
			// Provider.
			Cd.UnspecifiedDataSource.Providers.Add(DataProvider.SqlDataProvider);
			Cd.UnspecifiedDataSource.Providers.Add(DataProvider.OracleDataProvider);
			Cd.UnspecifiedDataSource.Providers.Add(DataProvider.OleDBDataProvider);
			Cd.UnspecifiedDataSource.Providers.Add(DataProvider.OdbcDataProvider);
			// The unspecified source is filled with its four providers first, then added last to
			// the source list.
			Cd.DataSources.Add(Cd.UnspecifiedDataSource);
			// Cancel or closing the dialog returns null. The provider stored is the selected
			// provider's Name.
			if( DataConnectionDialog .Show(Cd) == DialogResult.OK)
				return new OrigenDeDatos(Cd.SelectedDataProvider.Name ,Cd.ConnectionString);
			else
				return null;
		}

		/// <summary>
		/// Lee desde un archivo la configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="filename">Archivo desde donde se leerá la información</param>
		/// <returns>Si fué configurada la BD correctamente,
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos ObtenOrigenDeDatos(string filename)
		{
			// This overload assumes the file is encrypted.
			return BelneTra.BD.OrigenDeDatos.ObtenOrigenDeDatos(filename,true);
		}

		/// <summary>
		/// Lee desde un archivo la configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="filename">Archivo desde donde se leerá la información</param>
		/// <param name="Encriptado">Indica si el archivo origen será encriptado para leer sus datos</param>
		/// <returns>Si fué configurada la BD correctamente,
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos ObtenOrigenDeDatos(string filename,bool Encriptado)
		{
			// A missing name or missing file falls back to the interactive dialog, so this
			// overload can show UI. A result chosen there is not written back to any file.
			if(string.IsNullOrEmpty(filename))
				return BelneTra.BD.OrigenDeDatos.ObtenOrigenDeDatos();
			if(!File.Exists(filename))
				return BelneTra.BD.OrigenDeDatos.ObtenOrigenDeDatos();
			StreamReader archivo=null;
			string Proveedor,CadenaDeConexion,Linea;
			archivo=new StreamReader(filename);
			if(Encriptado)
			{
				Linea=archivo.ReadLine();
				// An empty or missing line returns null and does not open the dialog. Errors from
				// reading or decrypting are not caught here and reach the caller.
				if(string.IsNullOrEmpty(Linea))
				{
					archivo.Close();
					return null;
				}
				Proveedor=Encriptador.Desencripta(Linea);
				Linea=archivo.ReadLine();
				if(string.IsNullOrEmpty(Linea))
				{
					archivo.Close();
					return null;
				}
				CadenaDeConexion=Encriptador.Desencripta(Linea);
				archivo.Close();
				return new OrigenDeDatos(Proveedor,CadenaDeConexion);
			}
			else
			{
				Linea=archivo.ReadLine();
				if(string.IsNullOrEmpty(Linea))
				{
					archivo.Close();
					return null;
				}
				Proveedor=Linea;
				Linea=archivo.ReadLine();
				if(string.IsNullOrEmpty(Linea))
				{
					archivo.Close();
					return null;
				}
				CadenaDeConexion=Linea;
				archivo.Close();
				return new OrigenDeDatos(Proveedor,CadenaDeConexion);
			}

		}

		/// <summary>
		/// Escribe a un archivo, la información de configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="filename">Archivo a donde se escribiran los datos</param>
		/// <returns>Si la escritura fué realizada correctamente regrea un instancia de la clase
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos FijaOrigenDeDatos(string filename)
		{
			// This overload encrypts by default and always shows the dialog.
			return BelneTra.BD.OrigenDeDatos.FijaOrigenDeDatos(filename,true);
		}

		/// <summary>
		/// Escribe a un archivo, la información de configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="filename">Archivo a donde se escribiran los datos</param>
		/// <param name="Encriptado">Indica si la escritura será encriptada</param>
		/// <returns>Si la escritura fué realizada correctamente regrea un instancia de la clase
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos FijaOrigenDeDatos(string filename,bool Encriptado)
		{
			if(string.IsNullOrEmpty(filename))
				return null;

			try
			{
				// If the dialog is cancelled, null is returned and the file is not touched.
				OrigenDeDatos OrigenDeDatos =BelneTra.BD.OrigenDeDatos.ObtenOrigenDeDatos();
				if(OrigenDeDatos!=null)
				{
					// StreamWriter replaces any existing file. Any I/O or encryption error makes
					// the method return null.
					StreamWriter archivo=new StreamWriter(filename);
					if(Encriptado)
					{
						archivo.WriteLine(Encriptador.Encripta(OrigenDeDatos.Proveedor));
						archivo.WriteLine(Encriptador.Encripta(OrigenDeDatos.CadenaDeConexion));
					}
					else
					{
						archivo.WriteLine(OrigenDeDatos.Proveedor);
						archivo.WriteLine(OrigenDeDatos.CadenaDeConexion);
					}
					archivo.Close();
					return OrigenDeDatos;
				}
				else
					return null;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Escribe a un archivo, la información de configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="Proveedor">Proveedor del Objeto OleDB</param>
		/// <param name="CadenaDeConexion">Cadena de Conexión con la Base de Datos</param>
		/// <param name="filename">Archivo a donde se escribiran los datos</param>
		/// <param name="Encriptado">Indica si la escritura será encriptada</param>
		/// <returns>Si la escritura fué realizada correctamente regrea un instancia de la clase
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos FijaOrigenDeDatos(string Proveedor,string CadenaDeConexion,string filename,bool Encriptado)
		{
			if(string.IsNullOrEmpty(filename))
				return null;

			try
			{
				OrigenDeDatos OrigenDeDatos =new OrigenDeDatos(Proveedor,CadenaDeConexion);
				if(OrigenDeDatos!=null)
				{
					StreamWriter archivo=new StreamWriter(filename);
					if(Encriptado)
					{
						archivo.WriteLine(Encriptador.Encripta(OrigenDeDatos.Proveedor));
						archivo.WriteLine(Encriptador.Encripta(OrigenDeDatos.CadenaDeConexion));
					}
					else
					{
						archivo.WriteLine(OrigenDeDatos.Proveedor);
						// WriteLine(null) writes an empty line, and the reader treats an empty
						// line as missing. A null provider or connection string therefore saves a
						// file that reads back as null.
						archivo.WriteLine(OrigenDeDatos.CadenaDeConexion);
					}
					archivo.Close();
					return OrigenDeDatos;
				}
				else
					return null;
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Escribe a un archivo, la información de configuración de la Base de Datos a utilizar
		/// </summary>
		/// <param name="Obj">Objeto de configuración</param>
		/// <param name="filename">Archivo a donde se escribiran los datos</param>
		/// <param name="Encriptado">Indica si la escritura será encriptada</param>
		/// <returns>Si la escritura fué realizada correctamente regrea un instancia de la clase
		/// null cuando ocurrió algún error</returns>
		public static OrigenDeDatos FijaOrigenDeDatos(OrigenDeDatos Obj, string filename,bool Encriptado)
		{
			if(string.IsNullOrEmpty(filename))
				return null;

			try
			{
				// A null object returns null and leaves the file untouched.
				if(Obj!=null)
				{
					StreamWriter archivo=new StreamWriter(filename);
					if(Encriptado)
					{
						archivo.WriteLine(Encriptador.Encripta(Obj.Proveedor));
						archivo.WriteLine(Encriptador.Encripta(Obj.CadenaDeConexion));
					}
					else
					{
						archivo.WriteLine(Obj.Proveedor);
						archivo.WriteLine(Obj.CadenaDeConexion);
					}
					archivo.Close();
					return Obj;
				}
				else
					return null;
			}
			catch(Exception)
			{
				return null;
			}
		}
    }
}
