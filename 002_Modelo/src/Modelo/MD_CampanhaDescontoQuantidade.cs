/*
 * Reads and writes the quantity ranges stored in table TMVOCAMPANHADSQTD, where each row pairs a
 * minimum quantity (QTDMFD) with a discount percentage (PCDESC) for one campaign and element. An
 * instance maps its private fields to the table columns through MappingTable and, when built with
 * a code, loads its own row. The static methods query the same table for one campaign and element:
 * they list the ranges, test a sold quantity against them, and find the range a quantity falls
 * into. CriaNovoObjetoBaseadoNaQtd calls QtdFaixaDoElemento, which may fall back to
 * PrimeiraFaixaQtde, and then loads the matching row as an instance.
 */
using System;
using System.Data;
using System.Linq;
using System.Landix;
using Persistencia;

namespace Modelo
{
    class MD_CampanhaDescontoQuantidade : ModelBase
    {
        #region Fields
        private string _codigo;
        /// <summary>
        /// Both start at zero, so an instance that never loads a row reports a minimum quantity and
        /// a percentage of 0.
        /// </summary>
        private decimal _qtdeMinima = 0.0000m;
        private decimal _percDescMax = 0.0000m;
        /// <summary>
        /// These hold the key text of the campaign and the element; the lazy getters below build
        /// their objects from these codes.
        /// </summary>
        private string _codCampanhaDesconto;
        private MD_CampanhaDesconto _campanhaDesconto;
        private string _elementoCampanha;
        private MD_CampanhaDescontoElemento _campanhaDescontoElemento;
        #endregion

        #region Properties
        /// <summary>
        /// Each setter in this class stores the value and then sets IncField on the mapping entry
        /// whose attribute matches the field, so the string given to Find must stay equal to the
        /// field name passed to AddField.
        /// </summary>
        public string Codigo
        {
            get { return this._codigo; }
            set
            {
                this._codigo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public MD_CampanhaDesconto CampanhaDesconto
        {
            // The campaign is built from _codCampanhaDesconto on first read and cached, and the
            // cached object is returned afterwards even if _codCampanhaDesconto changes.
            get
            {
                if (this._campanhaDesconto == null)
                {
                    this._campanhaDesconto = new MD_CampanhaDesconto(this._codCampanhaDesconto);

                }
                return this._campanhaDesconto;
            }
            // The code is copied from the assigned campaign. Assigning null throws when Codigo is
            // read, after the cached field has already been set to null.
            set
            {
                this._campanhaDesconto = value;
                this._codCampanhaDesconto = this._campanhaDesconto.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codCampanhaDesconto").IncField = true;
            }
        }
        public MD_CampanhaDescontoElemento ElementoCampanha
        {
            get
            {
                if (this._campanhaDescontoElemento == null)
                {
                    // Uses the CampanhaDesconto property, so a campaign not yet accessed is built
                    // from the stored campaign code first.
                    this._campanhaDescontoElemento = new MD_CampanhaDescontoElemento(this.CampanhaDesconto, this._elementoCampanha);

                }
                return this._campanhaDescontoElemento;
            }
            set
            {
                this._campanhaDescontoElemento = value;
                this._elementoCampanha = this._campanhaDescontoElemento.Codigo ;
                this.MappingTable.Fields.Find(p => p.Atributo == "_elementoCampanha").IncField = true;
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
        /// There is no setter here; the value can come from the PCDESC column mapped to this field
        /// in the constructor.
        /// </summary>
        public decimal PercDescMax
        {
            get { return this._percDescMax; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Registers the column-to-field pairs. Only CDDQTD is passed true as the third argument,
        /// and every field is passed true as the fourth.
        /// </summary>
        public MD_CampanhaDescontoQuantidade() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVOCAMPANHADSQTD");

            this.MappingTable.AddField("CDDQTD", "_codigo", true, true);
            this.MappingTable.AddField("CDCAMP", "_codCampanhaDesconto", false, true);
            this.MappingTable.AddField("CDELEM", "_elementoCampanha", false, true);
            this.MappingTable.AddField("QTDMFD", "_qtdeMinima", false, true);
            this.MappingTable.AddField("PCDESC", "_percDescMax", false, true);
        }
        /// <summary>
        /// Codigo is set before Load so the code field holds the value and carries its IncField
        /// flag when the row is read.
        /// </summary>
        public MD_CampanhaDescontoQuantidade(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so a value such as it's is written as it''s inside the quoted
        /// SQL literals below; null stays null and concatenates as empty text.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns every range of the element's campaign and element as QTDMFD and PCDESC columns,
        /// with the smallest minimum first.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFaixas(MD_CampanhaDescontoElemento elementoCampanha)
        {
            string sql = "" +
                "    SELECT QTDMFD," +
                "                                     PCDESC" +
                "                               FROM TMVOCAMPANHADSQTD" +
                "                      WHERE CDCAMP = '"+EscapaSql(elementoCampanha.CampanhaDesconto.Codigo) +"'" +         
                "           AND CDELEM = '"+EscapaSql(elementoCampanha.Codigo)+"'" +      
                "        ORDER BY QTDMFD ";
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// The query keeps only ranges whose minimum is at or below the sold quantity, which
        /// DecimalToPadrao formats for the SQL text. The method returns what Select reports for
        /// that query; for example, ranges 10 and 20 with 5 sold leave no row.
        /// </summary>
        public static bool QuantidadeSatisfazFaixa(string codCampanha, string codElementoCampanha, decimal qtdeVendidaDoElemento)
        {
            string sql = "" +
                "    SELECT QTDMFD" +
                "                       FROM TMVOCAMPANHADSQTD" +
                "                      WHERE CDCAMP = '" + EscapaSql(codCampanha) + "'" +
                "           AND CDELEM = '" + EscapaSql(codElementoCampanha) + "'" +
                "           AND QTDMFD <= "+Persistencia.Conexao.Connection.DecimalToPadrao(qtdeVendidaDoElemento)  +
                "    ORDER BY QTDMFD DESC LIMIT 1 " +
                "     ";

            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Picks the largest minimum that is not above the sold quantity: with ranges 10, 20 and
        /// 50, a sale of 25 gives 20 and a sale of 50 gives 50.
        /// </summary>
        internal static decimal QtdFaixaDoElemento(string codCampanha, string codElementoCampanha, decimal qtdeVendidaDoElemento)
        {
            string sql = "" +
                    "    SELECT QTDMFD" +
                    "                               FROM TMVOCAMPANHADSQTD" +
                    "                      WHERE CDCAMP = '" + EscapaSql(codCampanha) + "'" +
                    "           AND CDELEM = '" + EscapaSql(codElementoCampanha) + "'" +
                    "           AND QTDMFD <= " + Persistencia.Conexao.Connection.DecimalToPadrao(qtdeVendidaDoElemento) + "" +
                    "    ORDER BY QTDMFD DESC LIMIT 1 " +
                    "";
            decimal qtde = decimal.MinusOne;
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                qtde = reader.FieldByName("QTDMFD").AsDecimal;
            }

            reader.Close();
            reader.Dispose();
            // This branch is also reached when a stored minimum is -1 or less. With ranges 10 and
            // 20 and 5 sold, no row matches, so the lowest range, 10, is returned, or 0 if the
            // element has no ranges.
            if (qtde <= decimal.MinusOne)
            {
                //econtra a menor faixa disponivel
                return MD_CampanhaDescontoQuantidade.PrimeiraFaixaQtde(codCampanha, codElementoCampanha);
            }
            return qtde;
        }

        /// <summary>
        /// Finds the range row for a sold quantity and loads it by CDDQTD. When no row matches, the
        /// unloaded instance from the first line is returned, with Codigo null and both quantities
        /// 0.
        /// </summary>
        public static MD_CampanhaDescontoQuantidade CriaNovoObjetoBaseadoNaQtd(MD_CampanhaDescontoElemento elementoCampanha, decimal qtdeVendidaDoElemento)
        {
            MD_CampanhaDescontoQuantidade camp = new MD_CampanhaDescontoQuantidade();

            // Because of the fallback, a sale below every range still resolves to the lowest one:
            // ranges 10 and 20 with 5 sold give 10, and the query below then finds the row with
            // QTDMFD 10.
            decimal qtdFaixaDoElemento = MD_CampanhaDescontoQuantidade.QtdFaixaDoElemento(elementoCampanha.CampanhaDesconto.Codigo, elementoCampanha.Codigo, qtdeVendidaDoElemento);
                   
            string sql = "" +
            "    SELECT CDDQTD" +
            "                               FROM TMVOCAMPANHADSQTD" +
            "                      WHERE CDCAMP = '" + EscapaSql(elementoCampanha.CampanhaDesconto.Codigo) + "'" +
            "           AND CDELEM = '" + EscapaSql(elementoCampanha.Codigo) + "'" +
            "           AND QTDMFD <= " + Persistencia.Conexao.Connection.DecimalToPadrao(qtdFaixaDoElemento) + "" +
            "    ORDER BY QTDMFD DESC LIMIT 1 " +
            "";
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                camp = new MD_CampanhaDescontoQuantidade(reader.FieldByName("CDDQTD").AsString);
            }
            reader.Close();
            reader.Dispose();

            return camp;
        }

        /// <summary>
        /// Returns the largest minimum quantity of the element, or 0 when it has no ranges, so an
        /// element without ranges and one whose only range is 0 give the same result.
        /// </summary>
        internal static decimal MaiorFaixaQtde(string codCampanha, string codElementoCampanha)
        {
            string sql = string.Empty;
            sql = "" +
                    "    SELECT QTDMFD" +
                    "                               FROM TMVOCAMPANHADSQTD" +
                    "                      WHERE CDCAMP = '" + EscapaSql(codCampanha) + "'" +
                    "           AND CDELEM = '" + EscapaSql(codElementoCampanha) + "'" +
                    "        ORDER BY QTDMFD DESC LIMIT 1 " +
                    "";
            decimal qtde = decimal.Zero;
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                qtde = reader.FieldByName("QTDMFD").AsDecimal;
            }

            reader.Close();
            reader.Dispose();
            return qtde;
        }

        //econtra a menor faixa disponivel
        internal static decimal PrimeiraFaixaQtde(string codCampanha, string codElementoCampanha)
        {
            string sql = string.Empty;
            sql = "" +
                    "    SELECT QTDMFD" +
                    "                               FROM TMVOCAMPANHADSQTD" +
                    "                      WHERE CDCAMP = '" + EscapaSql(codCampanha) + "'" +
                    "           AND CDELEM = '" + EscapaSql(codElementoCampanha) + "'" +
                    "        ORDER BY QTDMFD LIMIT 1 " +
                    "";
            // 0 is returned when there are no rows, and QtdFaixaDoElemento passes that on as the
            // element's range.
            decimal qtde = decimal.Zero;
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                qtde = reader.FieldByName("QTDMFD").AsDecimal;
            }

            reader.Close();
            reader.Dispose();
            return qtde;
        }
    }
}
