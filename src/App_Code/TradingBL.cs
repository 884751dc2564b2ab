using System;

using FT.GenericBL;

namespace FT.TradingBL
{
    public static class Bond
    {
        /// <summary>
        /// Table with sBondCode, one row a bond
        /// </summary>
        public static GenericResponse GetBondCodes(string sConString)
        {
            GenericResponse GenericResponse = new GenericResponse();
            try
            {
                GenericResponse.ResponseDataset = DataAccess.GetDataSet(sConString, "SELECT sBondCode FROM tblBond ORDER BY sBondCode");
                GenericResponse.ResponseStatus = true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("Bond", "GetBondCodes", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            return GenericResponse;
        }
    }
}
