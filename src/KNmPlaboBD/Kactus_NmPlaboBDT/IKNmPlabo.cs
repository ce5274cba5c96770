/*
 * Lists the custom operations that KNmPlabo exposes to COM beyond the AS_ provider calls.
 * Set_Appserver must be called first, because the others forward through the channel it creates.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPlaboBD
{
    [Guid("9CBC4785-4C0E-443C-967B-FD480E9DA545")]
    [ComVisible(true)]
    public interface IKNmPlabo
    {
        void Set_Appserver(string hostAndPort, string serviceName);

        /// <summary>
        /// KNmPlabo treats a return value of 1 as a failed login when it logs in again after a
        /// reconnect.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);


        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
