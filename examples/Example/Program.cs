// A caller's part: Example HOST PORT USER PASSWORD
using System;
using KNmHentiBD;

class Program
{
    static void Main(string[] args)
    {
        KNmHenti servidor = new KNmHenti();
        servidor.Set_Appserver(args[0], args[1]);

        object datos;
        string error;
        // User and password travel as one object array; the result code, output data and error
        // text come back through the return value and out parameters.
        int codigo = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
        // Prints datos element by element when it is an object array, otherwise as a single value.
        object[] datosArray = datos as object[];
        Console.WriteLine("ProgramLogin: " + codigo + " [" + (datosArray == null ? datos : string.Join(", ", datosArray)) + "] " + error);

        if (codigo == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            object salida;
            int cantidad = servidor.Generic(new object[] { "consulta", 1 }, out salida);
            Console.WriteLine("Generic: " + cantidad + " [" + string.Join(", ", (object[])salida) + "]");
        }
        servidor.Dispose();
    }
}
