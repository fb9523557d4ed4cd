/*
 * Maps the single-column table TMVOTABPRECOATUA, whose CDTAB key holds price-table codes, and
 * offers static helpers over it. These helpers create or upgrade the table, refill it from the
 * distinct codes in TMVOLIVRO, test it for rows, export it into an attachment and empty it. Each
 * instance loads one row by its code.
 */
using System;
using Persistencia;
using System.Data;
using System.Linq;

namespace Modelo
{

    public class MD_TabelaPrecosAtualizacao : ModelBase
    {
        string _codigo = "0";
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // Setting the code also sets IncField on the "_codigo" mapping entry, so it
                // depends on the constructor having added that mapping first.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public MD_TabelaPrecosAtualizacao()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOTABPRECOATUA");
            MappingTable.AddField("CDTAB", "_codigo", true);
        }

        public MD_TabelaPrecosAtualizacao(string codigo)
            : this()
        {
            // The chained this() builds the mapping before the Codigo setter looks it up, and Load
            // then reads the row by that key.
            Codigo = codigo;
            Load();
        }

        public static void RemoveInsereTabelaPrecosAtualizacao()
        {
            string sql;

            // The delete runs first so that the insert below leaves exactly one row per distinct
            // CDTAB in TMVOLIVRO, with no stale codes kept.
            sql = " DELETE FROM TMVOTABPRECOATUA ";
            Conexao.Connection.Execute(sql);

            sql = " INSERT INTO TMVOTABPRECOATUA (CDTAB) " +
                  " SELECT DISTINCT CDTAB FROM TMVOLIVRO ";
            Conexao.Connection.Execute(sql);
        }

        public static bool CriaTabela(out string nomeTabela)
        {
            // nomeTabela is assigned inside the argument list, so the out parameter is set before
            // either return path. The engine is disposed on both paths.
            System.Landix.Ldx_EngineTable ldx_EngineTable = new System.Landix.Ldx_EngineTable(Conexao.Connection, nomeTabela = "TMVOTABPRECOATUA");
            ldx_EngineTable.AddField(new System.Landix.Ldx_Field("CDTAB", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            if (!ldx_EngineTable.OpenUpgradeTable())
            {
                ldx_EngineTable.Dispose();
                return false;
            }
            else
            {
                ldx_EngineTable.Dispose();
                return true;
            }
        }

        public static bool ExisteDescarga()
        {
            return Conexao.Connection.Select("SELECT CDTAB FROM TMVOTABPRECOATUA");
        }

        public static bool Descarregar()
        {
            return new System.Landix.Ldx_PckEd(Conexao.Connection).ExpAnexarTabela("TMVOTABPRECOATUA", "");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            return descarga.Export_Attach_Table("TMVOTABPRECOATUA", "", "LDXED");
        }

        public static bool RemoveALL()
        {
            // Any non-negative count counts as success, so emptying an already empty table still
            // returns true.
            return Conexao.Connection.Execute("DELETE FROM TMVOTABPRECOATUA") >= 0;
        }
    }
}
