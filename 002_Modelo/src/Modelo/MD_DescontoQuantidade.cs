/*
 * Looks up a quantity-discount band in TMVODESCQUANT and holds its percentage, band limits, TPDESC
 * and IDAPLI values. Each lookup tries up to three tiers in order: rows for the exact product and
 * derivation, then group rows whose QTAGRM equals a grouping value, then group rows with QTAGRM 0.
 * The first tier that returns a row wins. Every tier accepts only rows whose region and praca
 * match the client or are blank or null, whose date range covers today, and whose TPDESC is A, F
 * or O. The item-based load matches the band containing a quantity and writes back which tier
 * matched, while the argument-based load matches exact band limits.
 */
using Persistencia;
using System;
using System.Landix;
namespace Modelo
{
    #region MD_DescontoQuantidade
    class MD_DescontoQuantidade
    {
        #region Atributos
        /// <summary>
        /// Band limits and percentage copied from NRININ, NRFIIN and PCDESC. They stay 0 when no
        /// row matches.
        /// </summary>
        private decimal _qtdeInicial = 0;
        private decimal _qtdeFinal = 0;
        private decimal _percDesconto = 0;
        private string _idfTipoAplicacao = "";
        /// <summary>
        /// Stays true until a lookup copies a row, so callers must check it before using the other
        /// values.
        /// </summary>
        private bool _isEmpty = true;
        /// <summary>
        /// Raw IDAPLI text, default "0". IdfLocalAplicacao parses it with int.Parse, so a
        /// non-numeric column value makes the getter throw FormatException.
        /// </summary>
        protected string _idfLocalAplicacao = "0";

        #endregion Atributos

        #region Propriedades
        public decimal QtdeInicial
        {
            get { return _qtdeInicial; }
            set { _qtdeInicial = value; }
        }
        public decimal QtdeFinal
        {
            get { return _qtdeFinal; }
            set { _qtdeFinal = value; }
        }
        public decimal PercDesconto
        {
            get { return _percDesconto; }
            set { _percDesconto = value; }
        }
        public string IdfTipoAplicacao
        {
            get { return _idfTipoAplicacao; }
            set { _idfTipoAplicacao = value; }
        }
        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { _isEmpty = value; }
        }
        /// <summary>
        /// The enum is stored as its integer text, so setting a value and reading it back
        /// round-trips through int.Parse.
        /// </summary>
        public EN_LocalAplicacaoDescQuant IdfLocalAplicacao
        {
            get { return (EN_LocalAplicacaoDescQuant)(int.Parse(_idfLocalAplicacao)); }
            set { _idfLocalAplicacao = ((int)value).ToString(); }
        }
        #endregion Propriedades

        #region Construtores
        /// <summary>
        /// Runs no query: IsEmpty stays true and every number stays 0.
        /// </summary>
        public MD_DescontoQuantidade()
        {
        }
        /// <summary>
        /// Runs the three-tier range lookup for the item and also overwrites the item's
        /// IdfTipoDescQuant.
        /// </summary>
        public MD_DescontoQuantidade(MD_PedidoItemMD1 item)
        {
            Load(item);
        }
        /// <summary>
        /// Rebuilds a known band: the limits must match NRININ and NRFIIN exactly rather than
        /// contain a quantity.
        /// </summary>
        public MD_DescontoQuantidade(string codProduto, string codDerivacao, decimal qtdeInicial, decimal qtdeFinal, string codPraca, string codRegiao, string codGrupo, decimal agrupamento)
        {
            Load(codProduto, codDerivacao, qtdeInicial, qtdeFinal, codPraca, codRegiao, codGrupo, agrupamento);
        }
        #endregion Construtores

        #region Métodos privados
        /// <summary>
        /// Doubles single quotes so a value can sit inside a SQL string literal; for example a'b
        /// becomes a''b. A null value returns null, which string concatenation turns into empty
        /// text.
        /// </summary>
        private static string Aspas(object valor)
        {
            return valor == null ? null : valor.ToString().Replace("'", "''");
        }
        private void Load(MD_PedidoItemMD1 item)
        {
            // Reset first so that when no tier matches, the item reports NENHUM instead of a value
            // left from an earlier lookup.
            item.IdfTipoDescQuant = EN_TipoDescQuant.NENHUM;
            // Tier one: product-specific rows only, because CDGRPR '0' and QTAGRM 0 exclude group
            // rows. A blank or null CDREG or CDPRAC acts as a wildcard.
            string selDescQtde = "" +
    " SELECT PCDESC, " +
    "        TPDESC, " +
    "        NRININ, " +
    "        NRFIIN, " +
    "        IDAPLI " +
    "   FROM TMVODESCQUANT " +
    "  WHERE CDPROD  = '" + Aspas(item.Produto.Codigo) + "' " +
    "    AND CDDRV   = '" + Aspas(item.Produto.CodDerivacao) + "' " +
    "    AND CDGRPR  = '0' " +
    "    AND QTAGRM  = 0 " +
    "    AND (CDREG  = '" + Aspas(item.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
    "    AND (CDPRAC = '" + Aspas(item.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) ";

            // With alternative units, the stored band limits are converted by the unit factor
            // before being compared with QtdVenda. A factor of 0 or less is replaced by 1 to avoid
            // a zero divisor. Example: factor 12 with flag "1" turns band 2..5 into 24..60, so a
            // QtdVenda of 30 matches.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
            {
                decimal valor = item.UnidadeAlternativa.VlrFatorConversao > 0 ? item.UnidadeAlternativa.VlrFatorConversao : 1;
                string div = (item.UnidadeAlternativa.IdfFatorConversao == "1" ? "*" : "/");
                selDescQtde += "" +
                    "   AND (NRININ " + div + " " + new Ldx_Object(valor).Coma2Point().AsString + ") <= " + new Ldx_Object(item.QtdVenda).Coma2Point().AsString + " " +
                    "   AND (NRFIIN " + div + " " + new Ldx_Object(valor).Coma2Point().AsString + ") >= " + new Ldx_Object(item.QtdVenda).Coma2Point().AsString;
            }
            else
            {
                // Without alternative units, the sold quantity must lie inside NRININ..NRFIIN
                // inclusive.
                selDescQtde += "" +
                    "   AND NRININ <= " + new Ldx_Object(item.QtdVenda).Coma2Point().AsString + " " +
                    "   AND NRFIIN >= " + new Ldx_Object(item.QtdVenda).Coma2Point().AsString;
            }

            // Today's date, converted by DateTimeToDateTimeUnix, must lie inside DTININ..DTFIM
            // inclusive.
            selDescQtde +=
    "   AND DTININ <= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
    "   AND DTFIM  >= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
    "   AND TPDESC IN ('A', 'F', 'O') ";
            // Only the first row is read, so when several bands overlap, the one with the highest
            // PCDESC is used.
            selDescQtde += " ORDER BY PCDESC DESC ";
            Ldx_DbDataReader reader = Conexao.Connection.SelectReader(selDescQtde);
            if (!reader.IsEmpty)
            {
                _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                _isEmpty = false;
                // Records that the discount came from the product tier.
                item.IdfTipoDescQuant = EN_TipoDescQuant.PRODUTO;
            }
            else
            {
                // Tier two: group rows whose QTAGRM equals the product's AgrupMinimo, tested
                // against SomaQuantidadeSubgrupo instead of the item's own quantity.
                selDescQtde = "" +
        " SELECT PCDESC, " +
        "        TPDESC, " +
        "        NRININ, " +
        "        NRFIIN, " +
        "        IDAPLI " +
        "   FROM TMVODESCQUANT " +
        "  WHERE CDPROD  = '0' " +
        "    AND CDDRV   = '0' " +
        "    AND CDGRPR  = '" + Aspas(item.Produto.Grupo.Codigo) + "' " +
        "    AND QTAGRM  = " + new Ldx_Object(item.Produto.AgrupMinimo).Coma2Point().AsString + " " +
        "    AND (CDREG  = '" + Aspas(item.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
        "    AND (CDPRAC = '" + Aspas(item.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
        "    AND NRININ <= " + new Ldx_Object(item.SomaQuantidadeSubgrupo()).Coma2Point().AsString + " " +
        "    AND NRFIIN >= " + new Ldx_Object(item.SomaQuantidadeSubgrupo()).Coma2Point().AsString + " " +
        "    AND DTININ <= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
        "    AND DTFIM  >= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
        "    AND TPDESC IN ('A', 'F', 'O') ";
                selDescQtde += " ORDER BY PCDESC DESC ";
                reader = Conexao.Connection.SelectReader(selDescQtde);
                if (!reader.IsEmpty)
                {
                    _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                    _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                    _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                    _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                    _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                    _isEmpty = false;
                    // Records a subgroup-tier match.
                    item.IdfTipoDescQuant = EN_TipoDescQuant.SUBGRUPO;
                }
                else
                {
                    // Tier three: group rows with QTAGRM 0, tested against SomaQuantidadeGrupo.
                    // When AgrupMinimo is 0, tiers two and three filter on the same QTAGRM and
                    // differ only in the summed quantity.
                    selDescQtde = "" +
" SELECT PCDESC, " +
"        TPDESC, " +
"        NRININ, " +
"        NRFIIN, " +
"        IDAPLI " +
"   FROM TMVODESCQUANT " +
"  WHERE CDPROD  = '0' " +
"    AND CDDRV   = '0' " +
"    AND CDGRPR  = '" + Aspas(item.Produto.Grupo.Codigo) + "' " +
"    AND QTAGRM  = 0 " +
"    AND (CDREG  = '" + Aspas(item.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
"    AND (CDPRAC = '" + Aspas(item.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
"    AND NRININ <= " + new Ldx_Object(item.SomaQuantidadeGrupo()).Coma2Point().AsString + " " +
"    AND NRFIIN >= " + new Ldx_Object(item.SomaQuantidadeGrupo()).Coma2Point().AsString + " " +
"    AND DTININ <= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
"    AND DTFIM  >= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
"    AND TPDESC IN ('A', 'F', 'O') ";
                    selDescQtde += " ORDER BY PCDESC DESC ";
                    reader = Conexao.Connection.SelectReader(selDescQtde);
                    if (!reader.IsEmpty)
                    {
                        _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                        _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                        _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                        _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                        _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                        _isEmpty = false;
                        // Records a group-tier match.
                        item.IdfTipoDescQuant = EN_TipoDescQuant.GRUPO;
                    }
                }
            }
            reader.Close();
            reader.Dispose();
        }
        /// <summary>
        /// Same three tiers as the item-based load, but with exact band limits, no unit conversion,
        /// and no item to tag. The caller supplies the grouping value for tier two.
        /// </summary>
        private void Load(string codProduto, string codDerivacao, decimal qtdeInicial, decimal qtdeFinal, string codPraca, string codRegiao, string codGrupo, decimal agrupamento)
        {
            string selDescQtde = "" +
    " SELECT PCDESC, " +
    "        TPDESC, " +
    "        NRININ, " +
    "        NRFIIN, " +
    "        IDAPLI " +
    "   FROM TMVODESCQUANT " +
    "  WHERE CDPROD  = '" + Aspas(codProduto) + "' " +
    "    AND CDDRV   = '" + Aspas(codDerivacao) + "' " +
    "    AND CDGRPR  = '0' " +
    "    AND QTAGRM  = 0 " +
    "    AND (CDREG  = '" + Aspas(codRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
    "    AND (CDPRAC = '" + Aspas(codPraca) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
    "    AND NRININ  =  " + new Ldx_Object(qtdeInicial).Coma2Point().AsString + " " +
    "    AND NRFIIN  =  " + new Ldx_Object(qtdeFinal).Coma2Point().AsString + " " +
    "    AND DTININ <=  " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
    "    AND DTFIM  >=  " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
    "    AND TPDESC IN ('A', 'F', 'O') ";

            selDescQtde += " ORDER BY PCDESC DESC ";
            Ldx_DbDataReader reader = Conexao.Connection.SelectReader(selDescQtde);
            if (!reader.IsEmpty)
            {
                _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                _isEmpty = false;
            }
            else
            {
                // Tier two: group rows with QTAGRM equal to the agrupamento argument.
                selDescQtde = "" +
        " SELECT PCDESC, " +
        "        TPDESC, " +
        "        NRININ, " +
        "        NRFIIN, " +
        "        IDAPLI " +
        "   FROM TMVODESCQUANT " +
        "  WHERE CDPROD  = '0' " +
        "    AND CDDRV   = '0' " +
        "    AND CDGRPR  = '" + Aspas(codGrupo) + "' " +
        "    AND QTAGRM  = " + new Ldx_Object(agrupamento).Coma2Point().AsString + " " +
        "    AND (CDREG  = '" + Aspas(codRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
        "    AND (CDPRAC = '" + Aspas(codPraca) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
        "    AND NRININ  =  " + new Ldx_Object(qtdeInicial).Coma2Point().AsString + " " +
        "    AND NRFIIN  =  " + new Ldx_Object(qtdeFinal).Coma2Point().AsString + " " +
        "    AND DTININ <= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
        "    AND DTFIM  >= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
        "    AND TPDESC IN ('A', 'F', 'O') ";

                selDescQtde += " ORDER BY PCDESC DESC ";
                reader = Conexao.Connection.SelectReader(selDescQtde);
                if (!reader.IsEmpty)
                {
                    _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                    _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                    _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                    _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                    _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                    _isEmpty = false;
                }
                else
                {
                    // Tier three: group rows with QTAGRM 0.
                    selDescQtde = "" +
            " SELECT PCDESC, " +
            "        TPDESC, " +
            "        NRININ, " +
            "        NRFIIN, " +
            "        IDAPLI " +
            "   FROM TMVODESCQUANT " +
            "  WHERE CDPROD  = '0' " +
            "    AND CDDRV   = '0' " +
            "    AND CDGRPR  = '" + Aspas(codGrupo) + "' " +
            "    AND QTAGRM  = 0 " +
            "    AND (CDREG  = '" + Aspas(codRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
            "    AND (CDPRAC = '" + Aspas(codPraca) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
            "    AND NRININ  =  " + new Ldx_Object(qtdeInicial).Coma2Point().AsString + " " +
            "    AND NRFIIN  =  " + new Ldx_Object(qtdeFinal).Coma2Point().AsString + " " +
            "    AND DTININ <= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
            "    AND DTFIM  >= " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + " " +
            "    AND TPDESC IN ('A', 'F', 'O') ";

                    selDescQtde += " ORDER BY PCDESC DESC ";
                    reader = Conexao.Connection.SelectReader(selDescQtde);
                    if (!reader.IsEmpty)
                    {
                        _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                        _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                        _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                        _idfTipoAplicacao = reader.FieldByName("TPDESC").AsString;
                        _idfLocalAplicacao = reader.FieldByName("IDAPLI").AsString;
                        _isEmpty = false;
                    }
                }
            }
            reader.Close();
            reader.Dispose();
        }
        #endregion Métodos privados

        #region Métodos públicos
        /// <summary>
        /// Returns true when either band limit differs; percentage, TPDESC and IDAPLI are ignored.
        /// Example: bands 1..10 and 1..20 give true, while two 1..10 bands with different
        /// percentages give false. A null argument throws NullReferenceException.
        /// </summary>
        public bool VerificaDiferente(MD_DescontoQuantidade desconto)
        {
            if ((this._qtdeInicial != desconto.QtdeInicial)
                || (this._qtdeFinal != desconto.QtdeFinal))
            {
                return true;
            }
            return false;
        }
        #endregion Métodos públicos
    }
    #endregion MD_DescontoQuantidade
}
