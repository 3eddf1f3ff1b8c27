using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;

namespace KNmHentiBD
{
    [Guid("CB2FF27D-C809-4C18-BA8B-0552F082F276")]
    [ComVisible(true)]
    public interface IKNmHenti
    {

        //FUNCIONES Y PROCEDIMIENTOS CUANDO SE INVOCA A TRAVÉS DE OBJETOS COM

        void Set_Appserver(String host, String port);

        int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }

    [Guid("3C3576B4-1DD1-4AEF-92CA-6733F8CF94CF")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmHentiBD.KNmHenti")]
    [ComVisible(true)]
    public class KNmHenti : IKNmHenti, IAppServer, IDisposable
    {
        private ServiceReference.IKNmHentiWCF com = null;
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;
        private String g_host;
        private String g_port;

        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        public KNmHenti()
		{

		}

		private void InicializaServer()
		{
			Set_Appserver(g_host, g_port);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new COMException(g_Txterror);
			}
		}

		public void Set_Appserver(String host, String port)
		{ 
			g_host = host;
			g_port = port;
            com = new ServiceWrapper<ServiceReference.IKNmHentiWCF>(host, port).Channel;
        }

		private void OnChannelFaulted(object sender, EventArgs e)
		{
			
		}

        #region NMServerDB

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
            ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] paramsArray;
            if (Params is Object[])
                paramsArray = (Object[])Params;
            else
            {
                paramsArray = new Object[1];
                paramsArray[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException timeoutEx)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] dataArray;
            if (!(Data is DBNull))
                dataArray = (Object[])Data;
            else
            {
                dataArray = new Object[1];
                dataArray[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion


        //FUNCIONES Y PROCEDIMIENTOS CUANDO SE INVOCA DIRECTAMENTE
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] dataOutArray;
                int x = com.ProgramLogin((object[])p_data_in, out dataOutArray, out  p_txtError);
                p_data_out = dataOutArray;
                return x;

            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException timeoutEx)
            {
                p_data_out = 0;
                p_txtError = timeoutEx.Message;
                return 1;
            }

            catch (Exception e)
            {

                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out Object pDataOUT)
        {
            Object[] pData;
            if (pDataIN is DBNull)
            {
                pData = new Object[1];
                pData[0] = "";
            }
            else
                pData = (object[])pDataIN;

            try
            {
                object[] dataOutArray;
                int x = com.Generic(pData, out dataOutArray);
                pDataOUT = dataOutArray;
                return x;

            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName  + Message);
            }

            catch (TimeoutException timeoutEx)
            {

                throw new COMException(timeoutEx.GetType().FullName  + Message);
            }

            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException timeoutEx)
            {

                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }


        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }

            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] dataOutArray;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOutArray);
                pDataOUT = dataOutArray;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }


        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                throw new COMException(e.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOutArray;
                int x = com.EjecutarSQL((object[])pDataIN, out dataOutArray, out pStError);
                pDataOUT = dataOutArray;
                return x;

            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object[] dataOutArray;
                int x = com.EjecutarSQL((object[])pDataIN, out dataOutArray, out pStError);
                pDataOUT = dataOutArray;
                return x;

            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();

                }
            }
        }
    }

    namespace ServiceReference
    {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
        [System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmHentiWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
        public interface IKNmHentiWCF
        {
            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmHentiWCF/AS_ApplyUpdatesResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmHentiWCF/AS_GetRecordsResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmHentiWCF/AS_DataRequestResponse")]
            object AS_DataRequest(string ProviderName, object[] Data);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmHentiWCF/AS_GetProviderNamesResponse")]
            object AS_GetProviderNames();

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmHentiWCF/AS_GetParamsResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            object AS_GetParams(string ProviderName, ref object OwnerData);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmHentiWCF/AS_RowRequestResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AS_Execute", ReplyAction = "http://kactus/IKNmHentiWCF/AS_ExecuteResponse")]
            void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmHentiWCF/ProgramLoginResponse")]
            int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/Generic", ReplyAction = "http://kactus/IKNmHentiWCF/GenericResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            int Generic(object[] pDataIN, out object[] pDataOUT);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmHentiWCF/BuscarFechaServidorResponse")]
            System.DateTime BuscarFechaServidor();

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmHentiWCF/ActualizarSalidasResponse")]
            void ActualizarSalidas(string pStCodProg);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmHentiWCF/BuscarPathProgramaArregloResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmHentiWCF/GenerarRMTResponse")]
            int GenerarRMT(object[] pDataIN);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmHentiWCF/AsignaEmpresaResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            void AsignaEmpresa(object[] pDataIN);

            [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmHentiWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmHentiWCF/EjecutarSQLResponse")]
            [System.ServiceModel.ServiceKnownType(typeof(object[]))]
            int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        }
    }
}
