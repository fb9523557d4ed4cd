/*
 * Maps TMVSPRAZOS rows, each pairing an order code with a number of payment-term days. Both
 * columns are registered with true and are set by the two-argument constructor before Load, so an
 * order can have several rows, one per day count. CriaTabela defines the same two columns for the
 * table engine.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PrazosPedido: ModelBase
    {
        private string _codPedido = "0";
        private int _numDiasPrazo;

        /// <summary>
        /// Código do Pedido
        /// </summary>
        public string CodPedido
        {
            get { return _codPedido; }
            set
            {
                _codPedido = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codPedido"; }).IncField = true;
            }
        }

        /// <summary>
        /// Número de Dias do Prazo
        /// </summary>
        public int NumDiasPrazo
        {
            get { return _numDiasPrazo; }
            set
            {
                _numDiasPrazo = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_numDiasPrazo"; }).IncField = true;
            }
        }

        public MD_PrazosPedido()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSPRAZOS");
            MappingTable.AddField("CDPED", "_codPedido", true);
            // Registered with true like CDPED, so the day count is part of what the constructor
            // sets before loading.
            MappingTable.AddField("NUPRPC", "_numDiasPrazo", true);
        }

        public MD_PrazosPedido(string codPedido, int numDiasPrazo)
            : this()
        {
            this.CodPedido = codPedido;
            this.NumDiasPrazo = numDiasPrazo;
            this.Load();
        }

        #region Métodos de criação das tabelas
        
        public static bool CriaTabela(out string nomeTabela)
        {
            // The out name is assigned inside the constructor argument, so the caller receives
            // "TMVSPRAZOS" even when creation fails.
            Ldx_EngineTable table = new Ldx_EngineTable(Conexao.Connection, nomeTabela = "TMVSPRAZOS");
            table.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            table.AddField(new Ldx_Field("NUPRPC", Ldx_Enum.DataTypes.Decimal, 10, 0, true, "0", true, false));
            // The table object is disposed on both the failure and the success path; the return
            // value only reports whether OpenUpgradeTable succeeded.
            if (table.OpenUpgradeTable() == false)
            {
                table.Dispose();
                return false;
            }
            table.Dispose();
            return true;
        }

        #endregion
    }
}
