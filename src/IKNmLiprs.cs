/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients reach
 * the application-server operations. Set_Appserver takes the endpoint. The other members pass
 * loosely typed object payloads, mostly object arrays, and return either nothing or an int status
 * alongside out data and error text.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmLiprsBD
{
    [Guid("CA40B351-39B6-4E89-8B4D-3AAEC0A64A67")]
    [ComVisible(true)]
    public interface IKNmLiprs
    {
        void Set_Appserver(string baseAddress, string serviceName);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);
        
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out string pStError);

        int Progreso(object pDataIn, out object pDataOut, out string pStError);

        int CargarDatos(object pDataIn, out object pDataOut, out string pStError);

        int AsignarLotes(object pDataIn, out object pDataOut, out string pStError);
    }
}
