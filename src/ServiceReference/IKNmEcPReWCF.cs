using System;
using System.ServiceModel;
using System.CodeDom.Compiler;

namespace KNmEcPReBD.ServiceReference
{
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmEcPReWCF", SessionMode = SessionMode.Required)]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IKNmEcPReWCF
    {
        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AS_Execute", ReplyAction = "http://kactus/IKNmEcPReWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        #region Programa a programar turnos rotativos por trabajador
        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmEcPReWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        #endregion

        #region Nomina Electronica
        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/Generic", ReplyAction = "http://kactus/IKNmEcPReWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmEcPReWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmEcPReWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmEcPReWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmEcPReWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmEcPReWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmEcPReWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
       
        #endregion
        #region ProcesoProgress
        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/Procesar", ReplyAction = "http://kactus/IKNmEcPReWCF/ProcesarResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmEcPReWCF/Progreso", ReplyAction = "http://kactus/IKNmEcPReWCF/ProgresoResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
        #endregion
    }
}
