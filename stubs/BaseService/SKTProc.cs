// Replaces the maker's base-service library (BaseService.Common): the project code of the
// installation, read from appSettings PROJECTCODE, and the project codes the order code knows.
using System.Configuration;

namespace BaseService.Common
{
    public enum ProjectCode
    {
        LANVEZO,
        SELMELIA,
        SOLVEVAN,
        VELVIDOR,
        RALLENIA,
        NORRIMEX,
        MELVAVAN,
        JalroVia,
        SKP,
        KingR
    }

    public static class SKTProc
    {
        /// <summary>The configured project code; "" when none is set.</summary>
        public static string GetProjectCode(string sktno, string version)
        {
            return ConfigurationManager.AppSettings["PROJECTCODE"] ?? "";
        }
    }
}
