/*
 * Drives KNmEcPRe as the COM client would: it connects and logs in with the four command-line
 * arguments, then prints the results of a provider listing, a one-parameter query, the server date
 * and an SQL statement. It exits with 1 when login returns a nonzero code or a call throws
 * COMException.
 */
using System;
using System.Runtime.InteropServices;
using KNmEcPReBD;

// Plays the COM client's part. Usage: Example <server> <port> <user> <password>
class Program
{
    static int Main(string[] args)
    {
        KNmEcPRe server = new KNmEcPRe();
        try
        {
            server.Set_Appserver(args[0], args[1]);
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out object data, out string error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            if (code != 0)
                return 1;
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            object parameters = new object[] { 1001 }, owner = null;
            Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("dspEmpleados", -1, out int recsOut, 0,
                "SELECT * FROM EMPLEADOS WHERE COD_EMPL = :COD_EMPL", ref parameters, ref owner));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            int rows = server.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 'S'" }, out object result, out error);
            Console.WriteLine("EjecutarSQL: " + rows + " " + string.Join(", ", (object[])result));
            return 0;
        }
        catch (COMException exception)
        {
            Console.WriteLine("COMException: " + exception.Message);
            return 1;
        }
        finally
        {
            // Runs on every exit, including the early return after a refused login and a throw
            // from too few arguments.
            server.Dispose();
        }
    }
}
