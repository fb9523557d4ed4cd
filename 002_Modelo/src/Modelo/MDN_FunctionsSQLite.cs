/*
 * Registers with Mono.Data.Sqlite an aggregate SQL function, GROUP_CONCAT_SEP(value, separator),
 * that SQLite calls once per row of each group to join that group's values with the separator
 * passed as the second argument.
 */
using System.Linq;
using Mono.Data.Sqlite;

namespace Modelo
{
    /// <summary>
    /// Funções para SQLite
    /// </summary>
    public static class MDN_FunctionsSQLite
    {
        #region LDXGESF
        /// <summary>
        /// Concatena strings de uma coluna selecionada em Group By
        /// </summary>
        [SqliteFunction(Name = "GROUP_CONCAT_SEP", Arguments = 2, FuncType = FunctionType.Aggregate)]
        public class GROUP_CONCAT_SEP : SqliteFunction
        {
            public override void Step(object[] args, int nStep, ref object contextData)
            {
                // The group's first row starts the text with its value alone, and each later row
                // adds the separator and then its value, so rows a, b, c with "-" give "a-b-c".
                if (contextData == null)
                    contextData = args[0].ToString();
                else
                    contextData = (string)contextData + args[1].ToString() + args[0].ToString();
            }

            public override object Final(object contextData)
            {
                return contextData;
            }
        }
        #endregion
    }
}
