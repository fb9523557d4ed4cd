/*
 * Models a gift rule mapped to TMVOBRINDE: buying a product and derivation can grant a quantity of
 * another product. Each property setter writes its field and sets IncField on the mapping entry
 * with that field's name. Objects are loaded by the full four-code key, or by product through
 * LoadPorData, which picks the rule in force on the database's current date.
 */
using System;

using Persistencia;

using System.Landix;

namespace Modelo
{
    public class MD_Brinde : ModelBase
    {

        //Atributos de controle interno
        private string _codigo = "0";
        private string _codDerivacao = "0";
        private string _codProdutoBrinde = "0";
        private string _codDerivacaoBrinde = "0";
        private string _idfAceitaMultiplo = "0";
        private string _descricao = "";
        private string _desUnidade = "";
        private string _desDerivacao = "";
        private decimal _qtdeMinima = 0;
        private decimal _qtdeBrinde = 0;
        private DateTime _dataInicial = DateTime.MinValue;
        private DateTime _dataFinal = DateTime.MinValue;

        private MD_Produto _produto = null;
        private MD_Produto _produtoBrinde = null;

        //Propriedades
        public MD_Produto Produto
        {
            get
            {
                if (this._produto == null)
                    this._produto = new MD_Produto(this._codigo, this._codDerivacao);
                return this._produto;
            }
            set
            {
                this._produto = value;
                this._codigo = this._produto.Codigo;
                this._codDerivacao = this._produto.CodDerivacao;
                // Find matches the attribute name given to AddField. If the names differ, Find
                // returns null and setting IncField throws.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        /// <summary>
        /// Works like Produto, but for the gift item's code and derivation.
        /// </summary>
        public MD_Produto ProdutoBrinde
        {
            get
            {
                if (this._produtoBrinde == null)
                    this._produtoBrinde = new MD_Produto(this._codProdutoBrinde, this._codDerivacaoBrinde);
                return this._produtoBrinde;
            }
            set
            {
                this._produtoBrinde = value;
                this._codProdutoBrinde = this._produtoBrinde.Codigo;
                this._codDerivacaoBrinde = this._produtoBrinde.CodDerivacao;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codProdutoBrinde").IncField = true;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacaoBrinde").IncField = true;
            }
        }

        public decimal QtdeMinima
        {
            get { return this._qtdeMinima; }
            set
            {
                this._qtdeMinima = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdeMinima").IncField = true;
            }
        }

        /// <summary>
        /// Stored as the text "1" or "0"; any other stored value reads as false.
        /// </summary>
        public bool IdfAceitaMultiplo
        {
            get { return this._idfAceitaMultiplo == "1"; }
            set
            {
                this._idfAceitaMultiplo = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfAceitaMultiplo").IncField = true;
            }
        }

        public string Descricao
        {
            get { return this._descricao; }
            set
            {
                this._descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public string DesUnidade
        {
            get { return this._desUnidade; }
            set
            {
                this._desUnidade = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desUnidade").IncField = true;
            }
        }

        public decimal QtdeBrinde
        {
            get { return this._qtdeBrinde; }
            set
            {
                this._qtdeBrinde = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdeBrinde").IncField = true;
            }
        }

        public DateTime DataInicial
        {
            get { return this._dataInicial; }
            set
            {
                this._dataInicial = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataInicial").IncField = true;
            }
        }

        public DateTime DataFinal
        {
            get { return this._dataFinal; }
            set
            {
                this._dataFinal = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataFinal").IncField = true;
            }
        }

        public string DesDerivacao
        {
            get { return this._desDerivacao; }
            set
            {
                this._desDerivacao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desDerivacao").IncField = true;
            }
        }

        //Construtores
        public MD_Brinde()
            : base(Conexao.Connection)
        {
            // The constructors that load data call this one first, so the mapping exists before
            // Load, LoadPorData or any setter runs.
            this.MappingTable = new MappingTable("TMVOBRINDE");
            this.MappingTable.AddField("CDPROD", "_codigo", true, true);
            this.MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            this.MappingTable.AddField("CDPRBR", "_codProdutoBrinde", true, true);
            this.MappingTable.AddField("CDDRBR", "_codDerivacaoBrinde", true, true);
            this.MappingTable.AddField("QTMIN", "_qtdeMinima", false, true);
            this.MappingTable.AddField("IDMLT", "_idfAceitaMultiplo", false, true);
            this.MappingTable.AddField("DSBR", "_descricao", false, false);
            this.MappingTable.AddField("DSUNBR", "_desUnidade", false, false);
            this.MappingTable.AddField("QTBR", "_qtdeBrinde", false, true);
            this.MappingTable.AddField("DTINIC", "_dataInicial", false, false);
            this.MappingTable.AddField("DTFIM", "_dataFinal", false, false);
            this.MappingTable.AddField("DSDRBR", "_desDerivacao", false, false);
        }

        public MD_Brinde(string codigo, string codDerivacao, string codProdutoBrinde, string codDerivacaoBrinde)
            : this()
        {

            this._codigo = codigo;
            this._codDerivacao = codDerivacao;
            this._codProdutoBrinde = codProdutoBrinde;
            this._codDerivacaoBrinde = codDerivacaoBrinde;

            Load();
        }

        /// <summary>
        /// Uses the Produto setter so the two product codes are set, and flagged, before
        /// LoadPorData filters on them.
        /// </summary>
        public MD_Brinde(MD_Produto produto)
            : this()
        {
            this.Produto = produto;

            LoadPorData();
        }

        /// <summary>
        /// Selects the rule whose DTINIC to DTFIM range includes the database's current date,
        /// bounds included, with the two dates converted by DateTimeUnixToDateTime. Values are
        /// written to the fields directly, so unlike the setters this sets no IncField flags.
        /// IsEmpty is set to false only when a row is found and is otherwise left as it was. The
        /// reader is closed and disposed either way.
        /// </summary>
        private void LoadPorData()
        {
            string sql = " SELECT CDPRBR, " +
                        "         CDDRBR, " +
                        "         QTMIN,  " +
                        "         IDMLT,  " +
                        "         DSBR,   " +
                        "         DSDRBR, " +
                        "         DSUNBR, " +
                        "         QTBR, " +
                        "  " + Conexao.Connection.DateTimeUnixToDateTime("DTINIC") + " AS DTINIC, " +
                        "  " + Conexao.Connection.DateTimeUnixToDateTime("DTFIM") + " AS DTFIM " +
                        "   " +
                        "FROM TMVOBRINDE " +
                        " WHERE CDPROD = '" + EscapaSql(this.Produto.Codigo) + "' " +
                        "   AND CDDRV  = '" + EscapaSql(this.Produto.CodDerivacao) + "' " +
                        "   AND DTINIC <= " + Conexao.Connection.DateNowDataBase() + " "+
                        "   AND DTFIM  >= " + Conexao.Connection.DateNowDataBase() + " ";

            var dr = Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                this._codProdutoBrinde = dr.FieldByName("CDPRBR").AsString;
                this._codDerivacaoBrinde = dr.FieldByName("CDDRBR").AsString;
                this._qtdeBrinde = dr.FieldByName("QTBR").AsDecimal;
                this._qtdeMinima = dr.FieldByName("QTMIN").AsDecimal;
                this._idfAceitaMultiplo = dr.FieldByName("IDMLT").AsString;
                this._desUnidade = dr.FieldByName("DSUNBR").AsString;
                this._descricao = dr.FieldByName("DSBR").AsString;
                this._desDerivacao = dr.FieldByName("DSDRBR").AsString;
                this._dataFinal = dr.FieldByName("DTFIM").AsDateTime;
                this._dataInicial = dr.FieldByName("DTINIC").AsDateTime;

                this.IsEmpty = false;
            }

            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// Doubles single quotes and maps null to an empty string before the value is placed in a
        /// quoted SQL literal.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }
}
