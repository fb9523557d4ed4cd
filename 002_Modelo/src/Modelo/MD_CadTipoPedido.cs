/*
 * Maps an order-type row of TMVOTIPPED to private string fields and lists the price tables tied to
 * that type. The boolean properties store their flags as "1" or "0" strings. Every setter also
 * marks its MappingTable entry with IncField, found by the attribute name registered in the
 * constructor. The code constructor builds the mapping, sets the code and loads, and
 * SelecionaTabelasPrecos then uses that code to query TMVOTABTIPPED.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_CadTipoPedido : ModelBase
    {
        #region Propriedades
        public String Codigo
        {
            set
            {
                _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
            get { return _codigo; }
        }
        public String Descricao
        {
            set
            {
                _descricao = value; MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
            get { return _descricao; }
        }
        public bool IdfPossuiTabelaPreco
        {
            set
            {
                // True is stored as "1" and false as "0". The getter reads back only "1" as true,
                // so any other stored value reads as false.
                _idfPossuiTabelaPreco = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfPossuiTabelaPreco").IncField = true;
            }
            get { return _idfPossuiTabelaPreco == "1"; }
        }
        public bool IdfTipoPedidoSemRestricao
        {
            set
            {
                _idfTipoPedidoSemRestricao = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfTipoPedidoSemRestricao").IncField = true;
            }
            get { return _idfTipoPedidoSemRestricao == "1"; }
        }
        public bool IdfPermitePedidoAbaixoMinimo
        {
            set
            {
                _idfPermitePedidoAbaixoMinimo = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfPermitePedidoAbaixoMinimo").IncField = true;
            }
            get { return _idfPermitePedidoAbaixoMinimo == "1"; }
        }
        public bool IdfTipoPedidoExigeMotivo
        {
            set
            {
                _idfTipoPedidoExigeMotivo = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfTipoPedidoExigeMotivo").IncField = true;
            }
            get { return _idfTipoPedidoExigeMotivo == "1"; }
        }

        public String IdfTipoCalculoImposto
        {
            set
            {
                // Unlike the flags, the tax-calculation identifier is kept as a plain string with
                // no conversion.
                _idfTipoCalculoImposto = value; MappingTable.Fields.Find(p => p.Atributo == "_idfTipoCalculoImposto").IncField = true;
            }
            get { return _idfTipoCalculoImposto; }
        }
        #endregion

        #region Atributos
        private String _codigo = "0";
        private String _descricao = "";
        /// <summary>
        /// Flags default to "0", so each bool property reads false until a value is set or loaded.
        /// The tax identifier starts empty.
        /// </summary>
        private String _idfPossuiTabelaPreco = "0";
        private String _idfTipoPedidoSemRestricao = "0";
        private String _idfPermitePedidoAbaixoMinimo = "0";
        private String _idfTipoPedidoExigeMotivo = "0";
        private String _idfTipoCalculoImposto = "";
        #endregion

        #region Construtores
        public MD_CadTipoPedido()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOTIPPED");
            MappingTable.AddField("CDTPPD", "_codigo", true, true);
            MappingTable.AddField("DSTPPD", "_descricao", false, false);
            MappingTable.AddField("IDTBES", "_idfPossuiTabelaPreco", false, true);
            MappingTable.AddField("IDTPSR", "_idfTipoPedidoSemRestricao", false, true);
            MappingTable.AddField("IDPAVM", "_idfPermitePedidoAbaixoMinimo", false, true);
            MappingTable.AddField("IDMTTP", "_idfTipoPedidoExigeMotivo", false, true);
            MappingTable.AddField("IDTPCI", "_idfTipoCalculoImposto", false, true);
        }

        public MD_CadTipoPedido(String codigo)
            : this()
        {
            // Setting Codigo needs the mapping built by the chained constructor, and Load runs
            // only after the code is in place.
            Codigo = codigo;
            Load();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Traz a lista de tabelas de preço do tipo do pedido
        /// </summary>
        public Ldx_DbDataTable SelecionaTabelasPrecos()
        {
            string sql;

            // Joins the type-to-table links with TMVOTABPRECO to get descriptions, so links to
            // codes absent from TMVOTABPRECO are dropped. The code has its single quotes doubled
            // inline before it goes into the literal, and the result is sorted by table code.
            sql = "   SELECT TI.CDTAB AS CDTAB, " +
                  "          TA.DSTAB AS DSTAB " +
                  "    FROM TMVOTABTIPPED TI INNER JOIN " +
                  "          TMVOTABPRECO TA ON (TA.CDTAB = TI.CDTAB) " +
                  "    WHERE TI.CDTPPD = '" + (Codigo == null ? null : Codigo.Replace("'", "''")) + "'"+
                  " ORDER BY TI.CDTAB ";

            return Conexao.Connection.SelectTable(sql);
        }

        #endregion
    }
}
