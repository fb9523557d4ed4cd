using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Gerador de códigos sequenciais: cada nome (ex.: INC_TMVSLOG) tem o seu contador na tabela
    /// TMVSGEN, e NextVal devolve o próximo valor, começando em 1.
    /// </summary>
    public class MDN_Generator : ModelBase
    {
        private string _nome;
        private int _valor;

        public MDN_Generator(string nome)
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSGEN");
            MappingTable.AddField("DSGEN", "_nome", true, true);
            MappingTable.AddField("NUGEN", "_valor", false, true);

            _nome = nome;
        }

        public int NextVal()
        {
            // Sem registro o contador parte de zero; o valor incrementado é gravado antes de
            // ser devolvido, então duas chamadas seguidas nunca recebem o mesmo código.
            if (!Load())
                _valor = 0;

            _valor++;
            MappingTable.Fields.Find(p => p.Atributo == "_valor").IncField = true;

            if (IsEmpty)
                Insert();
            else
                Update();

            return _valor;
        }

        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSGEN");
            tabela.AddField(new Ldx_Field("DSGEN", Ldx_Enum.DataTypes.String, 50, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("NUGEN", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));

            if (tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return true;
            }
            else
            {
                tabela.Dispose();
                return false;
            }
        }
    }
}
