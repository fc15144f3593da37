/*
 * Declares the COM-visible contract, under a fixed interface GUID, for the calls a COM client
 * makes besides the data-provider members: choosing server and port, logging in, the generic and
 * SQL requests, and the process and progress pair. KNmEcPRe implements it by forwarding each call
 * to a WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmEcPReBD
{
    [ComVisible(true)]
    [Guid("0D9E551B-12DD-4FC5-8D41-49C86ECE24DD")]
    public interface IAppServerFacade
    {
        #region Interface Midas.
        /// <summary>
        /// Takes the server address and then the port; it has to run before the other members,
        /// because it builds the channel they all call through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        #endregion
        #region Interfaces Kactus Reprogramación
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        #endregion
        #region Nomina Electronica

        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
        #region ProcesoProgress
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        #endregion

    }
}
