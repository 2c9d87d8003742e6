/*
 * This COM-visible interface, with its fixed Guid, declares the operations AppServerComWrapper
 * exposes beyond IAppServer. It includes Set_Appserver, so a COM client can choose the server
 * before making any other call.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KactusComClient
{
    [ComVisible(true)]
    [Guid("696EA5BD-62BC-4F6C-8478-6130041338D4")]
    public interface IAppServerCom
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
