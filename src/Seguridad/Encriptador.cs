/*
 * Encrypts and decrypts strings and files with symmetric ciphers, in two parallel sets. Instance
 * methods read each object's own settings (salt, iterations, IV, hash name and key size), while
 * static methods read a second set of static settings shared by all callers. Text methods derive
 * the key from a password with PasswordDeriveBytes, run Rijndael in CBC mode through a
 * CryptoStream and exchange ciphertext as Base64. File methods instead pad or cut the raw key
 * bytes to the cipher's key length, pick DES, TripleDES or Rijndael, and stream the source file
 * through a CryptoStream into the destination in fixed-size blocks. Decryption needs the same key,
 * algorithm and settings that were in effect when encrypting, and only the instance file methods
 * raise progress events.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace BelneTra.Seguridad 
{
	/// <summary>
	/// Each object carries its own copy of the settings, so changing one object's properties leaves
	/// other objects and the static settings untouched.
	/// </summary>
	public class Encriptador
	{
		#region Construtores
		/// <summary>
		/// Assigns the same values as the field initializers and Obj_ValoresDefault, so a new
		/// object and a reset object encrypt alike.
		/// </summary>
		public Encriptador()
		{
			_SaltValue_Ins = "<SALT_VALUE>";
			_PasswordIterations_Ins = 2;
			_InitVector_Ins = "<INIT_VECTOR_16>";
			_HashAlgorithm_Ins = "SHA1";
			_KeySize_Ins = 128;
		}
		#endregion
		#region Propiedades de Encriptacion INSTANCIA
		/// <summary>
		/// The ASCII bytes of this string are the salt for the password derivation in the text
		/// methods; the file methods never read it.
		/// </summary>
		private string _SaltValue_Ins = "<SALT_VALUE>";
		public string SaltValue_Ins
		{
			get { return _SaltValue_Ins; }
			set { _SaltValue_Ins = value; }
		}

		/// <summary>
		/// Iteration count passed to PasswordDeriveBytes; only the text methods use it, and
		/// encrypting and decrypting must agree on it.
		/// </summary>
		private int _PasswordIterations_Ins = 2;
		public int PasswordIterations_Ins
		{
			get { return _PasswordIterations_Ins; }
			set { _PasswordIterations_Ins = value; }
		}

		/// <summary>
		/// The ASCII bytes of this string, one byte per character, are the IV for every cipher this
		/// object uses, in the text and file methods alike.
		/// </summary>
		private string _InitVector_Ins = "<INIT_VECTOR_16>";
		public string InitVector_Ins
		{
			get { return _InitVector_Ins; }
			set { _InitVector_Ins = value; }
		}

		/// <summary>
		/// The setter accepts exactly "SHA1" or "MD5", matched case-sensitively; any other value,
		/// null included, is stored as "SHA1" without an error.
		/// </summary>
		private string _HashAlgorithm_Ins = "SHA1";
		public string HashAlgorithm_Ins
		{
			get { return _HashAlgorithm_Ins; }
			set
			{
				switch(value)
				{
					case "SHA1":
					case "MD5":
						_HashAlgorithm_Ins = value;
						break;
					default:
						_HashAlgorithm_Ins = "SHA1";
						break;
				}
			}
		}

		/// <summary>
		/// Key size in bits, which the setter limits to 128, 192 or 256; any other value, such as
		/// 64, silently becomes 128.
		/// </summary>
		private int _KeySize_Ins = 128;
		public int KeySize_Ins
		{
			get { return _KeySize_Ins; }
			set
			{
				switch(value)
				{
					case 128:
					case 192:
					case 256:
						_KeySize_Ins = value;
						break;
					default:
						_KeySize_Ins = 128;
						break;
				}
			}
		}
		#endregion

		#region Funciones de Encript/Desencript de Textos INSTANCIA

		/// <summary>
		/// Encrypts UTF-8 text by deriving KeySize_Ins / 8 key bytes from the password with the
		/// instance salt, hash and iteration count, then encrypting with Rijndael in CBC mode under
		/// the instance IV, and returns Base64. Salt and IV are fixed settings rather than per-call
		/// values, so equal text, password and settings give equal output.
		/// </summary>
		public string Obj_Encripta(string TextoPlano, string LlaveEncriptacion)
		{
			byte[] InitVectorBytes = Encoding.ASCII.GetBytes(InitVector_Ins);
			byte[] SaltValueBytes = Encoding.ASCII.GetBytes(SaltValue_Ins);
			byte[] PlainTextBytes = Encoding.UTF8.GetBytes(TextoPlano);
			PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm_Ins, PasswordIterations_Ins);
			// A fresh PasswordDeriveBytes is asked once, so the key depends only on password,
			// salt, hash name and iteration count; KeySize_Ins 256, for example, yields a 32-byte
			// key.
			byte[] KeyBytes = DerivedPassword.GetBytes(KeySize_Ins / 8);
			RijndaelManaged SymmetricKey = new RijndaelManaged();
			SymmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform Encryptor = SymmetricKey.CreateEncryptor(KeyBytes, InitVectorBytes);

			MemoryStream MemStream = new MemoryStream();
			CryptoStream CryptStream = new CryptoStream(MemStream, Encryptor, CryptoStreamMode.Write);
			CryptStream.Write(PlainTextBytes, 0, PlainTextBytes.Length);
			// FlushFinalBlock writes the last padded block into MemStream, and reading MemStream
			// before it would lose the tail of the ciphertext. Padding rounds output up to whole
			// 16-byte blocks: 5 bytes of text give 16 bytes, and 16 bytes give 32.
			CryptStream.FlushFinalBlock();

			byte[] CipherTextBytes = MemStream.ToArray();

			MemStream.Close();
			CryptStream.Close();

			return Convert.ToBase64String(CipherTextBytes);
		}

		/// <summary>
		/// Reverses Obj_Encripta by decoding Base64, deriving the key the same way and decrypting
		/// with the instance IV. Malformed Base64 throws FormatException before any key work, and a
		/// different password or changed settings usually fail when the final padding is checked.
		/// </summary>
		public string Obj_Desencripta(string TextoEncriptado, string LlaveEncriptacion)
		{
			byte[] InitVectorBytes = Encoding.ASCII.GetBytes(InitVector_Ins);
			byte[] SaltValueBytes = Encoding.ASCII.GetBytes(SaltValue_Ins);
			byte[] CipherTextBytes = Convert.FromBase64String(TextoEncriptado);
			PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm_Ins, PasswordIterations_Ins);
			byte[] KeyBytes = DerivedPassword.GetBytes(KeySize_Ins / 8);
			RijndaelManaged SymmetricKey = new RijndaelManaged();
			SymmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform Decryptor = SymmetricKey.CreateDecryptor(KeyBytes, InitVectorBytes);

			MemoryStream MemStream = new MemoryStream(CipherTextBytes);
			CryptoStream CryptStream = new CryptoStream(MemStream, Decryptor, CryptoStreamMode.Read);

			// Padding only ever adds bytes, so the ciphertext length bounds the plaintext and this
			// buffer is big enough; only the first ByteCount bytes hold text.
			byte[] PlainTextBytes = new byte[CipherTextBytes.Length];
			// Read may hand back the text in parts, so it is read until the stream ends.
			int ByteCount = 0, Leidos;
			while((Leidos = CryptStream.Read(PlainTextBytes, ByteCount, PlainTextBytes.Length - ByteCount)) > 0) ByteCount += Leidos;

			MemStream.Close();
			CryptStream.Close();

			// Decoding stops at ByteCount, so the unused zero tail of the buffer never becomes
			// part of the returned string.
			return Encoding.UTF8.GetString(PlainTextBytes, 0, ByteCount);
		}

		/// <summary>
		/// Uses the class's built-in key, so text from here decrypts with the one-argument
		/// Obj_Desencripta or the same key passed explicitly.
		/// </summary>
		public string Obj_Encripta(string Texto)
		{
			return Obj_Encripta(Texto, "<DEFAULT_KEY>");
		}

		public string Obj_Desencripta(string Texto)
		{
			return Obj_Desencripta(Texto, "<DEFAULT_KEY>");
		}

		/// <summary>
		/// Restores the construction values by writing the fields directly, bypassing the property
		/// setters.
		/// </summary>
		public void Obj_ValoresDefault()
		{
			_SaltValue_Ins = "<SALT_VALUE>";
			_PasswordIterations_Ins = 2;
			_InitVector_Ins = "<INIT_VECTOR_16>";
			_HashAlgorithm_Ins = "SHA1";
			_KeySize_Ins = 128;
		}
		#endregion

		#region Funciones de Encript/Desencript de Archivos INSTANCIA
		/// <summary>
		/// Encrypts Origen into Destino and returns 1, or -1 when Origen is missing or Destino is
		/// null or empty; I/O and crypto errors surface as exceptions. Unlike the text methods, the
		/// key is the raw ASCII bytes of LlaveEncriptacion fitted by ValidateByteArraySize, with no
		/// salt, hash or iterations.
		/// </summary>
		public int Obj_Encripta_Archivo(string Origen, string Destino, string LlaveEncriptacion, Algoritmo Alg)
		{
			// Fires with 0 before the argument check, so even a call that returns -1 reports a
			// start.
			if(Porcentaje_Progreso != null) Porcentaje_Progreso(0, Origen, Destino);
			//Chequemos los Errores Basicos en alguno de los argumentos y retornamos un codigo de Error
			if(!System.IO.File.Exists(Origen) || Destino == null || Destino.Length == 0) return -1;

			//Instanciamos los FileStreams para escribir/Leer los archivos
			System.IO.FileStream oldFile = new System.IO.FileStream(Origen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			// OpenOrCreate followed by SetLength(0) empties an existing destination, so no old
			// bytes remain past a shorter new output.
			System.IO.FileStream newFile = new System.IO.FileStream(Destino, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
			
			//Dejamos el Archivo nuevo en Cero
			newFile.SetLength(0);

			//Creamos un Buffer para el Mantenimiento de Bytes en Memoria
			byte[] block = new byte[5*1024];  //Usaremos 5 KBytes de Buffer
			long bytesProcessed = 0;
			//Obtenemos el tamaño del Archivo Origen
			long bytesInitial = oldFile.Length;
			// Last whole percentage reported; a new event fires only when the integer percentage
			// grows past it.
			int PreviousPercent = 0;
			
			//Inicializamos las Variables a usar en la Seleccion del Algoritmo a usar
			byte[] Key;
			// Only one provider is created, chosen by Alg, and the CryptoStream wraps newFile so
			// encrypted bytes go straight to disk.
			System.Security.Cryptography.CryptoStream CryptoStream;
			System.Security.Cryptography.TripleDESCryptoServiceProvider Tri_DESCryptoService;
			System.Security.Cryptography.DESCryptoServiceProvider DESCryptoService;
			System.Security.Cryptography.RijndaelManaged Rijndael;

			//Seleccionamos el Algoritmo
			switch(Alg)
			{
				// DES always takes 8 key bytes, whatever KeySize_Ins holds.
				case Algoritmo.DES:
					DESCryptoService = new DESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, 8);
					CryptoStream = new CryptoStream(newFile, DESCryptoService.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				// TripleDES caps the key at 192 bits: KeySize_Ins 128 gives 16 bytes, while 192
				// and 256 both give 24.
				case Algoritmo.Triple_Des:
					Tri_DESCryptoService = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize_Ins, 192) / 8);
					CryptoStream = new CryptoStream(newFile, Tri_DESCryptoService.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				// Rijndael takes the full KeySize_Ins / 8 bytes, which is 16, 24 or 32.
				case Algoritmo.Rijndael:
					Rijndael = new RijndaelManaged();
					Key = ValidateByteArraySize(LlaveEncriptacion, KeySize_Ins / 8);
					CryptoStream = new CryptoStream(newFile, Rijndael.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				// Any other Alg value is handled exactly like Triple_Des.
				default:
					Tri_DESCryptoService = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize_Ins, 192) / 8);
					CryptoStream = new CryptoStream(newFile, Tri_DESCryptoService.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
			}

			// Runs until the length taken at the start has been read. An empty source skips the
			// loop, and closing the stream then writes a single padded block.
			while(bytesProcessed < bytesInitial)
			{
				//Leemos el Origen en Buffers y vamos escribiendo al Destino encriptado
				int bytesReadA = oldFile.Read(block, 0, block.Length);

				//Escribimos el Bloque Encriptado
				CryptoStream.Write(block, 0, bytesReadA);

				//Acumulamos los Bytes Procesados para monitoreo y reportes y seguir hasta que terminemos el archivo de Origen
				bytesProcessed = bytesProcessed + bytesReadA;
				
				// Integer division decides the percentage. A 10,240-byte file read in 5,120-byte
				// blocks gives 50 and then 100, so two events fire. A 1,000,000-byte file gives 0
				// after the first block and 1 after the second, so some blocks raise no percentage
				// event.
				if(PreviousPercent < ((bytesProcessed * 100) / bytesInitial)) //Disparador de eventos para reportar el porcentaje de Encrypt
				{ //Si ya hubo un avance de un Numero Entero en porcentaje
					PreviousPercent = (int)((bytesProcessed * 100) / bytesInitial);
					if(Porcentaje_Progreso != null) Porcentaje_Progreso(PreviousPercent, Origen, Destino);
				}

				// Raised after every block with its size, the running total and the file size,
				// whether or not the percentage changed.
				if(Bloque_Encriptado != null) Bloque_Encriptado(bytesReadA, bytesProcessed, bytesInitial, Origen, Destino);
			}

			// Raised before the streams close, so the last padded block has not yet reached
			// Destino when handlers run. The CryptoStream.Close that follows writes that block and
			// closes newFile with it, which is why it comes first.
			if(Archivo_Encriptado != null) Archivo_Encriptado(bytesInitial, Origen, Destino);

			//Cerramos todo XD//
			CryptoStream.Close();
			// newFile was already closed through the CryptoStream, so the second Close has no
			// further effect.
			oldFile.Close();
			newFile.Close();
			
			// 1 means the whole source was processed; failures after the argument check throw
			// instead of returning a code.
			return 1;
		}
		/// <summary>
		/// Mirrors Obj_Encripta_Archivo with a decryptor: ciphertext is written into the
		/// CryptoStream and plaintext flows out into Destino. Key fitting, IV, algorithm choice,
		/// return codes and event order match the encrypting method, so it needs the same key, Alg,
		/// KeySize_Ins and InitVector_Ins that were used to encrypt.
		/// </summary>
		public int Obj_Desencripta_Archivo(string Origen, string Destino, string LlaveEncriptacion, Algoritmo Alg)
		{
			if(Porcentaje_Progreso != null) Porcentaje_Progreso(0, Origen, Destino);
			//Chequemos los Errores Basicos en alguno de los argumentos y retornamos un codigo de Error
			if(!System.IO.File.Exists(Origen) || Destino == null || Destino.Length == 0) return -1;

			//Instanciamos los FileStreams para escribir/Leer los archivos
			System.IO.FileStream oldFile = new System.IO.FileStream(Origen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.FileStream newFile = new System.IO.FileStream(Destino, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);

			//Dejamos el Archivo nuevo en Cero
			newFile.SetLength(0);

			//Creamos un Buffer para el Mantenimiento de Bytes en Memoria
			byte[] block = new byte[5 * 1024];  //Usaremos 5 KBytes de Buffer
			long bytesProcessed = 0;
			//Obtenemos el tamaño del Archivo Origen
			long bytesInitial = oldFile.Length;
			int PreviousPercent = 0;

			//Inicializamos las Variables a usar en la Seleccion del Algoritmo a usar
			byte[] Key;
			System.Security.Cryptography.CryptoStream CryptoStream;
			System.Security.Cryptography.TripleDESCryptoServiceProvider Tri_DESCryptoService;
			System.Security.Cryptography.DESCryptoServiceProvider DESCryptoService;
			System.Security.Cryptography.RijndaelManaged Rijndael;

			//Seleccionamos el Algoritmo
			switch(Alg)
			{
				case Algoritmo.DES:
					DESCryptoService = new DESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, 8);
					CryptoStream = new CryptoStream(newFile, DESCryptoService.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Triple_Des:
					Tri_DESCryptoService = new TripleDESCryptoServiceProvider();
					// Same 16- or 24-byte rule as when encrypting, so KeySize_Ins must not have
					// changed between the two calls.
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize_Ins, 192) / 8);
					CryptoStream = new CryptoStream(newFile, Tri_DESCryptoService.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Rijndael:
					Rijndael = new RijndaelManaged();
					Key = ValidateByteArraySize(LlaveEncriptacion, KeySize_Ins / 8);
					CryptoStream = new CryptoStream(newFile, Rijndael.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
				// Unknown Alg values decrypt as Triple_Des, matching the fallback in
				// Obj_Encripta_Archivo.
				default:
					Tri_DESCryptoService = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize_Ins, 192) / 8);
					CryptoStream = new CryptoStream(newFile, Tri_DESCryptoService.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector_Ins)), CryptoStreamMode.Write);
					break;
			}

			// Progress counts ciphertext bytes read, so 100 percent refers to the source size, not
			// to the smaller plaintext written.
			while(bytesProcessed < bytesInitial)
			{
				//Leemos el Origen en Buffers y vamos escribiendo al Destino desencriptado
				int bytesReadA = oldFile.Read(block, 0, block.Length);

				//Escribimos el Bloque Desencriptado
				CryptoStream.Write(block, 0, bytesReadA);

				//Acumulamos los Bytes Procesados para monitoreo y reportes y seguir hasta que terminemos el archivo de Origen
				bytesProcessed = bytesProcessed + bytesReadA;

				if(PreviousPercent < ((bytesProcessed * 100) / bytesInitial)) //Disparador de eventos para reportar el porcentaje de Decrypt
				{ //Si ya hubo un avance de un Numero Entero en porcentaje
					PreviousPercent = (int)((bytesProcessed * 100) / bytesInitial);
					if(Porcentaje_Progreso != null) Porcentaje_Progreso(PreviousPercent, Origen, Destino);
				}

				if(Bloque_Desencriptado != null) Bloque_Desencriptado(bytesReadA, bytesProcessed, bytesInitial, Origen, Destino);
			}

			// Reports bytesInitial, the ciphertext size. Padding is checked and removed only when
			// the CryptoStream closes afterwards, so a wrong key usually throws there, after the
			// events have already reported completion.
			if(Archivo_Desencriptado != null) Archivo_Desencriptado(bytesInitial, Origen, Destino);

			//Cerramos todo XD//
			CryptoStream.Close();
			oldFile.Close();
			newFile.Close();

			return 1;
		}
		/// <summary>
		/// Built-in key with Triple_Des; output decrypts with the two-argument
		/// Obj_Desencripta_Archivo.
		/// </summary>
		public int Obj_Encripta_Archivo(string Origen, string Destino)
		{
			return Obj_Encripta_Archivo(Origen, Destino, "<DEFAULT_KEY>", Algoritmo.Triple_Des);
		}
		public int Obj_Desencripta_Archivo(string Origen, string Destino)
		{
			return Obj_Desencripta_Archivo(Origen, Destino, "<DEFAULT_KEY>", Algoritmo.Triple_Des);
		}
		#endregion
		#region Propiedades de Encriptacion ESTATICA
		/// <summary>
		/// The static settings mirror the instance ones but are shared by all callers of the static
		/// methods. A change here affects every later static call, and instance objects never read
		/// them.
		/// </summary>
		private static string _SaltValue = "<SALT_VALUE>";
		public static string SaltValue
		{
			get { return _SaltValue; }
			set { _SaltValue = value; }
		}

		private static int _PasswordIterations = 2;
		public static int PasswordIterations
		{
			get { return _PasswordIterations; }
			set { _PasswordIterations = value; }
		}

		private static string _InitVector = "<INIT_VECTOR_16>";
		public static string InitVector
		{
			get { return _InitVector; }
			set { _InitVector = value; }
		}

		/// <summary>
		/// Same rule as the instance setter: only exact "SHA1" or "MD5" are kept, and anything else
		/// becomes "SHA1".
		/// </summary>
		private static string _HashAlgorithm = "SHA1";
		public static string HashAlgorithm
		{
			get { return _HashAlgorithm; }
			set
			{
				switch(value)
				{
					case "SHA1":
					case "MD5":
						_HashAlgorithm = value;
						break;
					default:
						_HashAlgorithm = "SHA1";
						break;
				}
			}
		}
		
		/// <summary>
		/// Anything other than 128, 192 or 256 is stored as 128.
		/// </summary>
		private static int _KeySize = 128;
		public static int KeySize
		{
			get { return _KeySize; }
			set
			{
				switch(value)
				{
					case 128:
					case 192:
					case 256:
						_KeySize = value;
						break;
					default:
						_KeySize = 128;
						break;
				}
			}
		}
		#endregion

		#region Funciones de Encript/Desencript de Textos ESTATICA
		/// <summary>
		/// Same steps as Obj_Encripta, reading the static settings. With equal settings and key,
		/// both give identical output, so text from one decrypts with the other.
		/// </summary>
		public static string Encripta(string TextoPlano, string LlaveEncriptacion)
		{
			byte[] InitVectorBytes = Encoding.ASCII.GetBytes(InitVector);
			byte[] SaltValueBytes = Encoding.ASCII.GetBytes(SaltValue);
			byte[] PlainTextBytes = Encoding.UTF8.GetBytes(TextoPlano);
			PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm, PasswordIterations);
			byte[] KeyBytes = DerivedPassword.GetBytes(KeySize / 8);
			RijndaelManaged SymmetricKey = new RijndaelManaged();
			SymmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform Encryptor = SymmetricKey.CreateEncryptor(KeyBytes, InitVectorBytes);

			MemoryStream MemStream = new MemoryStream();
			CryptoStream CryptStream = new CryptoStream(MemStream, Encryptor, CryptoStreamMode.Write);
			CryptStream.Write(PlainTextBytes, 0, PlainTextBytes.Length);
			CryptStream.FlushFinalBlock();

			byte[] CipherTextBytes = MemStream.ToArray();
			MemStream.Close();
			CryptStream.Close();

			return Convert.ToBase64String(CipherTextBytes);
		}

		/// <summary>
		/// Static counterpart of Obj_Desencripta, with the same Base64, padding and buffer rules.
		/// </summary>
		public static string Desencripta(string TextoEncriptado, string LlaveEncriptacion)
		{
			byte[] InitVectorBytes = Encoding.ASCII.GetBytes(InitVector);
			byte[] SaltValueBytes = Encoding.ASCII.GetBytes(SaltValue);
			byte[] CipherTextBytes = Convert.FromBase64String(TextoEncriptado);
			PasswordDeriveBytes DerivedPassword = new PasswordDeriveBytes(LlaveEncriptacion, SaltValueBytes, HashAlgorithm, PasswordIterations);
			byte[] KeyBytes = DerivedPassword.GetBytes(KeySize / 8);
			RijndaelManaged SymmetricKey = new RijndaelManaged();
			SymmetricKey.Mode = CipherMode.CBC;
			ICryptoTransform Decryptor = SymmetricKey.CreateDecryptor(KeyBytes, InitVectorBytes);

			MemoryStream MemStream = new MemoryStream(CipherTextBytes);
			CryptoStream CryptStream = new CryptoStream(MemStream, Decryptor, CryptoStreamMode.Read);

			// The ciphertext length bounds the plaintext, so this buffer always fits.
			byte[] PlainTextBytes = new byte[CipherTextBytes.Length];
			// Read may hand back the text in parts, so it is read until the stream ends.
			int ByteCount = 0, Leidos;
			while((Leidos = CryptStream.Read(PlainTextBytes, ByteCount, PlainTextBytes.Length - ByteCount)) > 0) ByteCount += Leidos;

			MemStream.Close();
			CryptStream.Close();

			return Encoding.UTF8.GetString(PlainTextBytes, 0, ByteCount);
		}

		/// <summary>
		/// Built-in key; pairs with the one-argument Desencripta.
		/// </summary>
		public static string Encripta(string Texto)
		{
			return Encripta(Texto, "<DEFAULT_KEY>");
		}

		public static string Desencripta(string Texto)
		{
			return Desencripta(Texto, "<DEFAULT_KEY>");
		}

		/// <summary>
		/// Resets the shared static settings, which affects every caller of the static methods.
		/// </summary>
		public static void ValoresDefault()
		{
			_SaltValue = "<SALT_VALUE>";
			_PasswordIterations = 2;
			_InitVector = "<INIT_VECTOR_16>";
			_HashAlgorithm = "SHA1";
			_KeySize = 128;
		}
		#endregion

		#region Funciones de Encript/Desencript de Archivos ESTATICA
		/// <summary>
		/// Static counterpart of Obj_Encripta_Archivo, using the same key fitting and algorithm
		/// choice with the static settings. It raises no events and returns nothing, so a missing
		/// source or empty destination is skipped silently.
		/// </summary>
		public static void Encripta_Archivo(string Origen, string Destino, string LlaveEncriptacion, Algoritmo Alg)
		{
			if(!System.IO.File.Exists(Origen) || Destino == null || Destino.Length == 0) return;
			System.IO.FileStream oldFile = new System.IO.FileStream(Origen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.FileStream newFile = new System.IO.FileStream(Destino, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
			newFile.SetLength(0); //Dejamos el Archivo nuevo en Cero

			//Inicializamos las Variables a usar en la Seleccion del Algoritmo a usar
			byte[] Key;
			System.Security.Cryptography.CryptoStream encStream;
			System.Security.Cryptography.TripleDESCryptoServiceProvider TDEA;
			System.Security.Cryptography.DESCryptoServiceProvider DES;
			System.Security.Cryptography.RijndaelManaged Rijndael;

			//Creamos un Buffer para el Mantenimiento de Bytes en Memoria
			byte[] block = new byte[4096];
			long bytesProcessed = 0;
			//Obtenemos el tamaño del Archivo Origen
			long bytesInitial = oldFile.Length;

			//Seleccionamos el Algoritmo
			switch(Alg)
			{
				case Algoritmo.DES:
					DES = new DESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, 8);
					encStream = new CryptoStream(newFile, DES.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Triple_Des:
					TDEA = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize, 192) / 8);
					encStream = new CryptoStream(newFile, TDEA.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Rijndael:
					Rijndael = new RijndaelManaged();
					Key = ValidateByteArraySize(LlaveEncriptacion, KeySize / 8);
					encStream = new CryptoStream(newFile, Rijndael.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				default:
					TDEA = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize, 192) / 8);
					encStream = new CryptoStream(newFile, TDEA.CreateEncryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
			}

			// The buffer size only sets how much is read per pass; the CryptoStream buffers across
			// writes, so the output does not depend on it.
			while(bytesProcessed < bytesInitial)
			{
				//Leemos el Origen en Buffers y vamos escribiendo al Destino encriptado
				int bytesReadA = oldFile.Read(block, 0, block.Length);
				//Escribimos el Bloque Encriptado
				encStream.Write(block, 0, bytesReadA);
				//Acumulamos los Bytes Procesados para seguir hasta que terminemos el archivo de Origen
				bytesProcessed = bytesProcessed + bytesReadA;
			}
			// Closing the CryptoStream first writes the final padded block and closes newFile with
			// it.
			encStream.Close();
			oldFile.Close();
			newFile.Close();
		}
		/// <summary>
		/// Static decrypting counterpart. For the same key, Alg and settings, its output matches
		/// Obj_Desencripta_Archivo, and a wrong key usually throws at the close below.
		/// </summary>
		public static void Desencripta_Archivo(string Origen, string Destino, string LlaveEncriptacion, Algoritmo Alg)
		{
			if(!System.IO.File.Exists(Origen) || Destino == null || Destino.Length == 0) return;
			System.IO.FileStream oldFile = new System.IO.FileStream(Origen, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.FileStream newFile = new System.IO.FileStream(Destino, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
			newFile.SetLength(0); //Dejamos el Archivo nuevo en Cero

			//Inicializamos las Variables a usar en la Seleccion del Algoritmo a usar
			byte[] Key;
			System.Security.Cryptography.CryptoStream encStream;
			System.Security.Cryptography.TripleDESCryptoServiceProvider TDEA;
			System.Security.Cryptography.DESCryptoServiceProvider DES;
			System.Security.Cryptography.RijndaelManaged Rijndael;

			//Creamos un Buffer para el Mantenimiento de Bytes en Memoria
			byte[] block = new byte[2048];
			long bytesProcessed = 0;
			//Obtenemos el tamaño del Archivo Origen
			long bytesInitial = oldFile.Length;

			//Seleccionamos el Algoritmo
			switch(Alg)
			{
				case Algoritmo.DES:
					DES = new DESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, 8);
					encStream = new CryptoStream(newFile, DES.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Triple_Des:
					TDEA = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize, 192) / 8);
					encStream = new CryptoStream(newFile, TDEA.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				case Algoritmo.Rijndael:
					Rijndael = new RijndaelManaged();
					Key = ValidateByteArraySize(LlaveEncriptacion, KeySize / 8);
					encStream = new CryptoStream(newFile, Rijndael.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
				default:
					TDEA = new TripleDESCryptoServiceProvider();
					Key = ValidateByteArraySize(LlaveEncriptacion, Math.Min(KeySize, 192) / 8);
					encStream = new CryptoStream(newFile, TDEA.CreateDecryptor(Key, System.Text.Encoding.ASCII.GetBytes(InitVector)), CryptoStreamMode.Write);
					break;
			}

			while(bytesProcessed < bytesInitial)
			{
				//Leemos el Origen en Buffers y vamos escribiendo al Destino desencriptado
				int bytesReadA = oldFile.Read(block, 0, block.Length);
				//Escribimos el Bloque Desencriptado
				encStream.Write(block, 0, bytesReadA);
				//Acumulamos los Bytes Procesados para seguir hasta que terminemos el archivo de Origen
				bytesProcessed = bytesProcessed + bytesReadA;
			}
			encStream.Close();
			oldFile.Close();
			newFile.Close();
		}

		/// <summary>
		/// Built-in key with Triple_Des and the static settings.
		/// </summary>
		public static void Encripta_Archivo(string Origen, string Destino)
		{
			Encripta_Archivo(Origen, Destino, "<DEFAULT_KEY>", Algoritmo.Triple_Des);
		}

		/// <summary>
		/// Built-in key with Triple_Des; reverses the two-argument Encripta_Archivo.
		/// </summary>
		public static void Desencripta_Archivo(string Origen, string Destino)
		{
			Desencripta_Archivo(Origen, Destino, "<DEFAULT_KEY>", Algoritmo.Triple_Des);
		}
		#endregion

		#region Funcion para mantener los bytes de la llave mayores al pertinente y no dar error en los Algoritmos alternos DES, TripleDES, Rijdandel
		/// <summary>
		/// Every file method passes through here, so all of them fit keys with the same filler
		/// byte.
		/// </summary>
		private static byte[] ValidateByteArraySize(string Cad, int lenght)
		{
			return ValidateByteArraySize(Cad, lenght, 83);
		}

		/// <summary>
		/// Builds exactly lenght bytes, copying the key's ASCII bytes up to that length and filling
		/// the remaining positions with Filler. Key "abc" with lenght 8 gives a, b, c then five
		/// Filler bytes, and a 30-character key with lenght 24 keeps only its first 24. Non-ASCII
		/// characters become '?' bytes, and a null key throws in GetBytes.
		/// </summary>
		private static byte[] ValidateByteArraySize(string Cad, int lenght, byte Filler)
		{
			//Primero obtenemos los Bytes Basicos de la cadena
			byte[] Arr = new byte[lenght];
			byte[] CadBytes = System.Text.Encoding.ASCII.GetBytes(Cad);
			for(int Cont = 0; Cont < lenght; Cont++)
			{
				if(CadBytes.Length > Cont) Arr[Cont] = CadBytes[Cont]; else Arr[Cont] = Filler;
			}

			return Arr;
		}
		#endregion

		#region Eventos
		/// <summary>
		/// Raised only by the instance file methods, once per file after the copy loop, with the
		/// source size and both paths.
		/// </summary>
		public event OnProcessedFile Archivo_Encriptado;
		public event OnProcessedFile Archivo_Desencriptado;
		/// <summary>
		/// Raised after each block with the bytes in that block, the running total and the total
		/// size.
		/// </summary>
		public event OnProcessFile Bloque_Encriptado;
		public event OnProcessFile Bloque_Desencriptado;
		/// <summary>
		/// Shared by encryption and decryption; it receives 0 at the start of each call and then
		/// each new whole percentage.
		/// </summary>
		public event OnPercentProgress Porcentaje_Progreso;
		#endregion
	}
}
