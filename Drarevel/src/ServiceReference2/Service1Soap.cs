using System;
using System.CodeDom.Compiler;
using System.Data;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Drarevel.ServiceReference2 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://WevServiceVersiones/", ConfigurationName="ServiceReference2.Service1Soap")]
    public interface Service1Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/UltimaVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="UltimaVersionResult")]
        System.Data.DataTable UltimaVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/UltimaVersion", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> UltimaVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/EstadisticaInsert", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void EstadisticaInsert(System.Guid id_cliente, System.DateTime fecha, int cantidad_proyectos);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/EstadisticaInsert", ReplyAction="*")]
        System.Threading.Tasks.Task EstadisticaInsertAsync(System.Guid id_cliente, System.DateTime fecha, int cantidad_proyectos);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/TablasServer", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="TablasServerResult")]
        System.Data.DataSet TablasServer(string[] nombresTablas);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/TablasServer", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataSet> TablasServerAsync(string[] nombresTablas);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ResumenTablas", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ResumenTablasResult")]
        System.Data.DataTable ResumenTablas();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ResumenTablas", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> ResumenTablasAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ComprobarImagenes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ComprobarImagenesResult")]
        System.Data.DataTable ComprobarImagenes(int id_version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ComprobarImagenes", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> ComprobarImagenesAsync(int id_version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/CopiarProcFunc", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="CopiarProcFuncResult")]
        System.Data.DataTable CopiarProcFunc(string fechaDesde);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/CopiarProcFunc", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> CopiarProcFuncAsync(string fechaDesde);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerDatosTabla", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ObtenerDatosTablaResult")]
        System.Data.DataTable ObtenerDatosTabla(string nombreTabla);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerDatosTabla", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> ObtenerDatosTablaAsync(string nombreTabla);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerDatosUltimaVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ObtenerDatosUltimaVersionResult")]
        System.Data.DataTable ObtenerDatosUltimaVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerDatosUltimaVersion", ReplyAction="*")]
        System.Threading.Tasks.Task<System.Data.DataTable> ObtenerDatosUltimaVersionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerTablas", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ObtenerTablasResult")]
        string[] ObtenerTablas();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ObtenerTablas", ReplyAction="*")]
        System.Threading.Tasks.Task<string[]> ObtenerTablasAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/CompararVersiones", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="CompararVersionesResult")]
        int CompararVersiones(int versionCliente);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/CompararVersiones", ReplyAction="*")]
        System.Threading.Tasks.Task<int> CompararVersionesAsync(int versionCliente);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ComprobarLink", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="ComprobarLinkResult")]
        bool ComprobarLink();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/ComprobarLink", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> ComprobarLinkAsync();

		[System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/MostrarLink", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="MostrarLinkResult")]
        string MostrarLink();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/MostrarLink", ReplyAction="*")]
        System.Threading.Tasks.Task<string> MostrarLinkAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/MaxActualizacion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="MaxActualizacionResult")]
        int MaxActualizacion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://WevServiceVersiones/MaxActualizacion", ReplyAction="*")]
        System.Threading.Tasks.Task<int> MaxActualizacionAsync();
    }
}
