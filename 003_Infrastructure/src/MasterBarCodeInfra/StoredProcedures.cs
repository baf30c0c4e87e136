/*
 * Hands out stored procedure names. Every static method builds a new list, adds one fixed name and
 * returns it. sp_InsComponentOption and sp_UpdateCommonCompAttrib return the names of procedures
 * whose definitions DBScripts builds as scripts.
 */
using System.Collections.Generic;

namespace MasterBarCodeInfra
{
    /// <summary>
    /// Keeps no state, so every call returns a separate list.
    /// </summary>
    public class StoredProcedures
    {
		public static List<string> atsp_BizRuleValidate()
        {
            List<string> Query = new List<string>();
            Query.Add("atsp_BizRuleValidate");

            return Query;
        }

        public static List<string> Sp_InvIndRptFetch()
        {
            List<string> _ListOfQuery = new List<string>();
            string fName = "Sp_InvIndRptFetch";
            // The switch tests a local string set just above, so it always takes its single case
            // and the list always ends up with exactly one entry.
            switch (fName)
            {
                case "Sp_InvIndRptFetch":
                    _ListOfQuery.Add("Sp_InvIndRptFetch");
                    break;

            }
            return _ListOfQuery;
        }

        public static List<string> sp_InsComponentOption()
        {
            List<string> _ListOfQuery = new List<string>();
            string fName = "sp_InsComponentOption";
            switch (fName)
            {
                case "sp_InsComponentOption":
                    _ListOfQuery.Add("sp_InsComponentOption");
                    break;
            }
            return _ListOfQuery;
        }
        
        public static List<string> BCNKitComponentUpload()
        {
            List<string> _ListOfQuery = new List<string>();
            string fName = "BCNKitComponentUpload";
            switch (fName)
            {
                case "BCNKitComponentUpload":
                    _ListOfQuery.Add("BCNKitComponentUpload");
                    break;
            }
            return _ListOfQuery;
        }
        public static List<string> sp_StrParamInsAutoMatically()
        {
            List<string> _ListOfQuery = new List<string>();
            string fName = "sp_StrParamInsAutoMatically";
            switch (fName)
            {
                case "sp_StrParamInsAutoMatically":
                    _ListOfQuery.Add("sp_StrParamInsAutoMatically");
                    break;
            }
            return _ListOfQuery;
        }

        /// <summary>
        /// Returns the name only. The CREATE OR ALTER script for this procedure comes from the
        /// DBScripts method of the same name.
        /// </summary>
        public static List<string> sp_UpdateCommonCompAttrib()
        {
            List<string> _ListOfQuery = new List<string>();
            string fName = "sp_UpdateCommonCompAttrib";
            switch (fName)
            {
                case "sp_UpdateCommonCompAttrib":
                    _ListOfQuery.Add("sp_UpdateCommonCompAttrib");
                    break;
            }
            return _ListOfQuery;
        }

	}
}
