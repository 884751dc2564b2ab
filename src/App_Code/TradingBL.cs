namespace FT.TradingBL
{
    public static class Bond
    {
        /// <summary>
        /// Table with sBondCode, one row a bond
        /// </summary>
        public static GenericResponse GetBondCodes(string sConString)
        {
            return DataAccess.GetResponse("Bond.GetBondCodes", sConString, "SELECT sBondCode FROM tblBond ORDER BY sBondCode");
        }
    }
}
