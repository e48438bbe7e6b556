/*
 * Declares the COM-visible contract for the bridge, apart from the IAppServer methods it also
 * implements. The fixed Guid keeps the interface identity stable across registrations. Parameters
 * typed Object arrive as COM variants, and the implementation casts most of them to object arrays
 * before forwarding.
 */
using System;
using System.Runtime.InteropServices;
namespace ReportBridge
{
    [ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("2B1E1F70-651C-40A2-BDA0-6B2C391D685C")]
    public interface IReportComBridge 
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

}
