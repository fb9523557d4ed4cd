/*
 * Maps table TMVSBETA, whose single column IDBETA is exposed as the string Idf_beta. CriaTabela
 * rebuilds that table through Ldx_EngineTable, declaring one integer field, and returns the table
 * name through its out parameter. LimpaTabelaVersaoBeta removes the rows with a raw DELETE on the
 * shared connection.
 */
using Modelo;
using Persistencia;
using System.Landix;
namespace Modelo
{
    public class MDN_VersaoBeta : ModelBase
    {
        public string Idf_beta
        {
            get
            {
                return _idf_beta;
            }
            set
            {
                _idf_beta = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_idf_beta").IncField = true;
            }
        }

        private string _idf_beta = "0";

        public MDN_VersaoBeta() : base(Persistencia.Conexao.Connection)
        {
            base.MappingTable = new MappingTable("TMVSBETA");

            base.MappingTable.AddField("IDBETA", "_idf_beta", false, true);
        }

        public static bool CriaTabela(out string nome_tabela)
        {
            const bool apaga = true;
            // The out parameter is assigned inside the constructor call, so nome_tabela is set
            // even when the method later returns false.
            Ldx_EngineTable engine = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSBETA");

            Ldx_DbConnection connBase = Persistencia.Conexao.Connection;
            Ldx_PckOD odBase = new Ldx_PckOD(connBase);

            if (odBase.ExistsTable(nome_tabela) || !connBase.ExistTable(nome_tabela))
                odBase.DropTable(nome_tabela);

            if (!odBase.ExistsTable(nome_tabela) || connBase.ExistTable(nome_tabela))
                engine.DropTable();

            engine.AddField(new Ldx_Field("IDBETA", Ldx_Enum.DataTypes.Integer, 1, 0, apaga, "0", false, false));

            // OpenUpgradeTable applies the declared field. The engine is disposed on both the
            // failure path and the success path.
            if (!engine.OpenUpgradeTable())
            {
                engine.Dispose();

                return false;
            }

            engine.Dispose();

            return true;
        }

        public void LimpaTabelaVersaoBeta()
        {
            // There is no WHERE clause, so every row is deleted.
            string comando = " DELETE FROM TMVSBETA ";

            Persistencia.Conexao.Connection.Execute(comando);
        }
    }
}
