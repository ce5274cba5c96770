// Does what the Kactus Delphi client does with KNmPlaboBD.KNmPlabo: connect, log in,
// make each call once and dispose. Usage: Client.exe host:port service-name user
using System;
using KNmPlaboBD;

namespace Client
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The using block disposes the KNmPlabo once every call has been made.
            using (var server = new KNmPlabo())
            {
                // args[0] is host:port and args[1] the service name, as in the usage line above.
                server.Set_Appserver(args[0], args[1]);
                object dataOut, ownerData = "owner", parameters = new object[] { "p1" };
                string error;
                int count;
                // The stub server answers every call except ProgramLogin with a fault until a
                // non-empty user has logged in, so this call comes first.
                Print("ProgramLogin", server.ProgramLogin(new object[] { args[2], "clave" }, out dataOut, out error), dataOut, error);
                Print("AS_GetRecords", server.AS_GetRecords("dspEmpleados", -1, out count, 0, "select * from empleados", ref parameters, ref ownerData), count);
                Print("AS_ApplyUpdates", server.AS_ApplyUpdates("dspEmpleados", new object[] { "delta" }, 0, out count, ref ownerData), count);
                Print("AS_DataRequest", server.AS_DataRequest("dspEmpleados", new object[] { "dato" }));
                Print("AS_GetProviderNames", server.AS_GetProviderNames());
                Print("AS_GetParams", server.AS_GetParams("dspEmpleados", ref ownerData), ownerData);
                Print("AS_RowRequest", server.AS_RowRequest("dspEmpleados", "fila", 1, ref ownerData));
                // AS_GetRecords took parameters by ref, so it gets a fresh array before AS_Execute
                // uses it again.
                parameters = new object[] { "p2" };
                server.AS_Execute("dspEmpleados", "update empleados", ref parameters, ref ownerData);
                // AS_Execute returns nothing, so its results are read from the two ref arguments
                // it filled.
                Print("AS_Execute", parameters, ownerData);
                Print("EjecutarSQL", server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error), dataOut, error);
                Print("Generic", server.Generic(new object[] { "generico", 1 }, out dataOut), dataOut);
                Print("BuscarFechaServidor", server.BuscarFechaServidor());
                server.ActualizarSalidas("NMPLABO");
                // ActualizarSalidas returns nothing, so "done" only shows that the call came back
                // without throwing.
                Print("ActualizarSalidas", "done");
                server.BuscarPathProgramaArreglo(new object[] { "NMPLABO" }, "params", "A", "admin", out dataOut);
                Print("BuscarPathProgramaArreglo", dataOut);
                Print("GenerarRMT", server.GenerarRMT(new object[] { "2026", "12" }));
                server.AsignaEmpresa(new object[] { "01" });
                Print("AsignaEmpresa", "done");
            }
        }

        /// <summary>
        /// The values are printed as one array, so Print("X", 0, "a") writes "X: [0, a]".
        /// </summary>
        private static void Print(string call, params object[] values)
        {
            Console.WriteLine(call + ": " + Show(values));
        }

        /// <summary>
        /// Recurses into nested object arrays, so { "a", { 1, 2 } } becomes "[a, [1, 2]]". Any
        /// other value goes through Convert.ToString.
        /// </summary>
        private static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", Array.ConvertAll(array, Show)) + "]";
        }
    }
}
