// Does what the Delphi client program does with KBpAboExBD.KBpAboEx.
// Arguments: server (host:port), service, user.
using System;
using KBpAboExBD;

class Program
{
    static void Main(string[] args)
    {
        var server = new KBpAboEx();
        // Missing arguments throw IndexOutOfRangeException; the user, args[2], is read only at the
        // login.
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int code = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: {0} {1}", code, error);
        // Zero is the success code, so after a refused login only its error is printed.
        if (code == 0)
        {
            Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: {0}", server.AS_GetProviderNames());
        }
        server.Dispose();
    }
}
