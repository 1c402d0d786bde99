// Stand-in for SQL Server: starts the TDS server of this project on 127.0.0.1 over an SQLite file.
// Use: mono ServidorSql.exe PUERTO ARCHIVO.db
using System;
using System.Threading;

namespace ServidorSql
{
    public static class Programa
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Uso: ServidorSql.exe PUERTO ARCHIVO_SQLITE");
                return 1;
            }
            ServidorTds Servidor = new ServidorTds(int.Parse(args[0]), args[1]);
            Servidor.Iniciar();
            Console.WriteLine("Servidor SQL (sustituto) en 127.0.0.1:{0} sobre {1}", Servidor.Puerto, args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
