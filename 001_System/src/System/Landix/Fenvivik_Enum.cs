using System;

namespace System.Landix
{
    /// <summary>
    /// Classe Ldx_Enum
    /// </summary>
    /// 
    public static class Ldx_Enum
    {
        public enum DataTypes
        {
            String,
            /// <summary>
            /// Char é o mesmo tipo texto que String (Ldx_Field o chama assim).
            /// </summary>
            Char = String,
            Decimal,
            Integer,
            DateTime,
            Boolean
        }

        public enum Flags
        {
            PrimaryKey,
            None
        }

        /// <summary>
        /// The numeric values follow declaration order (FIREBIRD = 0 to MYSQL = 5); inserting a
        /// member shifts every stored value after it.
        /// </summary>
        public enum BANCO
        {
            /// <summary>
            /// FIREBIRD = 0 (banco Firebird)
            /// </summary>
            FIREBIRD,

            /// <summary>
            /// ORACLE = 1 (banco Oracle)
            /// </summary>
            ORACLE,

            /// <summary>
            /// POSTGRESQL = 2 (banco PostgreSQL)
            /// </summary>
            POSTGRESQL,
            
            /// <summary>
            /// SQLITE = 3 (banco SQLite)
            /// </summary>
            SQLITE,
            
            /// <summary>
            /// SQL_SERVER = 4 (banco Microsoft SQL Server)
            /// </summary>
            SQL_SERVER,

            /// <summary>
            /// MYSQL = 5 (banco MySql)
            /// </summary>
            MYSQL
        }
    }
}
