/*
 * Maps one row of TMVOPOCOMERCIALELEM: an element (product, product group, supplier or supplier
 * family) of a commercial policy, with its item, group or family and quantity thresholds. Each
 * property setter stores the value and sets IncField on the matching mapping entry that the
 * constructor registered. The parameterized constructor sets the three identifying fields through
 * those setters and then calls Load. The internal checks build SQL over the order's items in
 * TMVSITE joined to TMVOPROD, filtered by this element's type and codes, run it on the shared
 * connection, and compare the count or sum with the stored thresholds.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PoliticaComercialElemento : ModelBase
    {
        /// <summary>
        /// Cached policy object, built on first read of PoliticaComercial from
        /// _codPoliticaComercial unless the setter has already supplied one.
        /// </summary>
        private MD_PoliticaComercial _politicaComercial;
        /// <summary>
        /// Code fields start as the text "0" rather than null, so the getters and the SQL builders
        /// get a string even before Load or a setter runs.
        /// </summary>
        private string _codPoliticaComercial = "0";
        /// <summary>
        /// Holds the enum's integer value as text; TipoElemento converts it in both directions.
        /// </summary>
        protected string _tipoElemento = "0";
        private string _codElemento = "0";
        private string _derivacaoProd = "0";
        private string _familiaForn = "0";
        private int _nroMinimo;
        private string _idfQtdMinGrupoOuFamilia = "0";
        /// <summary>
        /// A single threshold shared by NroMinimoGruposAtingido and NroMinimoFamiliasAtingido; each
        /// compares it with its own distinct count.
        /// </summary>
        private int _qtdMinGrupoOuFamilia;
        /// <summary>
        /// QtdTotalMin and QtdTotalMax form an inclusive range that QtdMinimaMaximaAtingido checks
        /// against the summed sold quantity.
        /// </summary>
        private int _qtdTotalMin;
        private int _qtdTotalMax;
        private string _idfPercDescMax = "0";
        private decimal _percDescMaxElemento;

        /// <summary>
        /// Código da Política Comercial
        /// </summary>
        public MD_PoliticaComercial PoliticaComercial
        {
            get
            {
                // The object is built only once; later changes to _codPoliticaComercial that
                // bypass the setter do not rebuild it.
                if (_politicaComercial == null)
                {
                    _politicaComercial = new MD_PoliticaComercial(_codPoliticaComercial);
                }
                return _politicaComercial;
            }
            set
            {
                _politicaComercial = value;
                // Keeps the cached object and the mapped code in step; a null value throws when
                // Codigo is read.
                _codPoliticaComercial = _politicaComercial.Codigo;
                // The attribute string must equal the name passed to AddField in the constructor,
                // or the lookup finds no entry; every setter below uses the same pattern.
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codPoliticaComercial"; }).IncField = true;
            }
        }

        /// <summary>
        /// Tipo do Elemento
        /// </summary>
        public EN_IdfElementoPoliticaComercial TipoElemento
        {
            // Parses the stored text back to the enum, e.g. "2" gives the member whose value is 2;
            // the default "0" gives value 0, and non-numeric text throws FormatException.
            get { return (EN_IdfElementoPoliticaComercial)Int32.Parse(_tipoElemento); }
            set
            {
                // Stores the underlying integer as text, e.g. a member with value 3 is stored as
                // "3".
                _tipoElemento = ((int)value).ToString();
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_tipoElemento"; }).IncField = true;
            }
        }

        /// <summary>
        /// Código do Elemento
        /// </summary>
        public string CodElemento
        {
            get { return _codElemento; }
            set
            {
                _codElemento = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codElemento"; }).IncField = true;
            }
        }

        /// <summary>
        /// Código da Derivação do Produto
        /// </summary>
        public string DerivacaoProd
        {
            get { return _derivacaoProd; }
            set
            {
                _derivacaoProd = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_derivacaoProd"; }).IncField = true;
            }
        }

        /// <summary>
        /// Código da Família do Fornecedor
        /// </summary>
        public string FamiliaForn
        {
            get { return _familiaForn; }
            set
            {
                _familiaForn = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_familiaForn"; }).IncField = true;
            }
        }

        /// <summary>
        /// Número mínimo de itens
        /// </summary>
        public int NroMinimo
        {
            get { return _nroMinimo; }
            set
            {
                _nroMinimo = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_nroMinimo"; }).IncField = true;
            }
        }

        /// <summary>
        /// Identificador Qtd Min Grupo ou Familia
        /// </summary>
        public string IdfQtdMinGrupoOuFamilia
        {
            get { return _idfQtdMinGrupoOuFamilia; }
            set
            {
                _idfQtdMinGrupoOuFamilia = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfQtdMinGrupoOuFamilia"; }).IncField = true;
            }
        }

        /// <summary>
        /// Qtd Mim de Grupo ou Familia
        /// </summary>
        public int QtdMinGrupoOuFamilia
        {
            get { return _qtdMinGrupoOuFamilia; }
            set
            {
                _qtdMinGrupoOuFamilia = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdMinGrupoOuFamilia"; }).IncField = true;
            }
        }

        /// <summary>
        /// Qtd Minima Total
        /// </summary>
        public int QtdTotalMin
        {
            get { return _qtdTotalMin; }
            set
            {
                _qtdTotalMin = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdTotalMin"; }).IncField = true;
            }
        }

        /// <summary>
        /// Qtd Maxima Total
        /// </summary>
        public int QtdTotalMax
        {
            get { return _qtdTotalMax; }
            set
            {
                _qtdTotalMax = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdTotalMax"; }).IncField = true;
            }
        }

        /// <summary>
        /// Identificador do Percentual de Desconto Maximo do Elemento
        /// </summary>
        public string IdfPercDescMax
        {
            get { return _idfPercDescMax; }
            set
            {
                _idfPercDescMax = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfPercDescMax"; }).IncField = true;
            }
        }

        /// <summary>
        /// Percentual de Desconto Maximo do Elemento
        /// </summary>
        public decimal PercDescMaxElemento
        {
            get { return _percDescMaxElemento; }
            set
            {
                _percDescMaxElemento = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_percDescMaxElemento"; }).IncField = true;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. D'AGUA
        /// becomes D''AGUA; null becomes an empty string.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Runs a query on every read and caches nothing; the table and key columns depend on
        /// TipoElemento.
        /// </summary>
        public string NomeElemento
        {
            get
            {
                String sql = "";
                String nome = "";
                // PRODUTO and FORNECEDOR_FAMILIA need a second key (derivation or family) besides
                // CodElemento; the other two types match on the code alone.
                if (TipoElemento == EN_IdfElementoPoliticaComercial.PRODUTO)
                {
                    sql = " SELECT DSITEM AS NOME " +
                          " FROM TMVOPROD " +
                          " WHERE CDPROD = '" + EscapaSql(CodElemento) + "'" +
                          "        AND CDDRV = '" + EscapaSql(DerivacaoProd) + "' ";
                }
                else if (TipoElemento == EN_IdfElementoPoliticaComercial.GRUPO_PRODUTO)
                {
                    sql = " SELECT DSGRPR AS NOME " +
                          " FROM TMVOGRPROD " +
                          " WHERE CDGRPR  = '" + EscapaSql(CodElemento) + "' ";
                }
                else if (TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR)
                {
                    sql = " SELECT DSFORN AS NOME " +
                          " FROM TMVOFORNECEDOR " +
                          " WHERE CDFORN  = '" + EscapaSql(CodElemento) + "' ";
                }
                else if (TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA)
                {
                    sql = " SELECT DSFAM  AS NOME " +
                          " FROM TMVOFAMILIA " +
                          " WHERE CDFORN  = '" + EscapaSql(CodElemento) + "'" +
                          "        AND CDFAM = '" + EscapaSql(FamiliaForn) + "' ";
                }
                // Executa SQL
                Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
                // If no row matches, the property returns an empty string.
                if (!dr.IsEmpty)
                {
                    nome = dr.FieldByName("NOME").AsString;
                }
                // The reader is closed and disposed before returning, so no open reader is left on
                // the shared connection.
                dr.Close(); dr.Dispose();
                return nome;
            }
        }

        /// <summary>
        /// Builds the column-to-field mapping that the setters' Find lookups and Load rely on.
        /// </summary>
        public MD_PoliticaComercialElemento()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIALELEM");
            // The three fields registered with true are exactly the ones the second constructor
            // sets before it calls Load.
            MappingTable.AddField("CDPOCO", "_codPoliticaComercial", true);
            MappingTable.AddField("IDTIPO", "_tipoElemento", true);
            MappingTable.AddField("CDTPEL", "_codElemento", true);
            MappingTable.AddField("CDDRV", "_derivacaoProd");
            MappingTable.AddField("CDFAM", "_familiaForn");
            MappingTable.AddField("NRMNIT", "_nroMinimo");
            MappingTable.AddField("IDQMGF", "_idfQtdMinGrupoOuFamilia");
            MappingTable.AddField("QTMGF", "_qtdMinGrupoOuFamilia");
            MappingTable.AddField("QTMNIV", "_qtdTotalMin");
            MappingTable.AddField("QTMXIV", "_qtdTotalMax");
            MappingTable.AddField("IDBDPR", "_idfPercDescMax");
            MappingTable.AddField("PCDSPR", "_percDescMaxElemento");
        }

        public MD_PoliticaComercialElemento(MD_PoliticaComercial politicaComercial, EN_IdfElementoPoliticaComercial tpElemento, String codElemento)
            : this()
        {
            // The setters run before Load so that policy, type and code are in place when the row
            // is read.
            this.PoliticaComercial = politicaComercial;
            this.TipoElemento = tpElemento;
            this.CodElemento = codElemento;
            this.Load();
        }

        /// <summary>
        /// Counts the order's items that fall under this element and returns true when the count
        /// reaches NroMinimo; with NroMinimo 0 the result is always true, because a count is never
        /// negative.
        /// </summary>
        internal bool NroMinimoItensAtingido(MD_Pedido pedido)
        {
            String extraWhere = "";
            // Same type-to-column mapping as NomeElemento, but applied to the joined product row
            // (alias PROD), so it filters items instead of naming the element.
            if (this.TipoElemento == EN_IdfElementoPoliticaComercial.PRODUTO)
            {
                extraWhere += " AND PROD.CDPROD = '" + EscapaSql(this.CodElemento) + "'" +
                              "  AND PROD.CDDRV = '" + EscapaSql(this.DerivacaoProd) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.GRUPO_PRODUTO)
            {
                extraWhere += " AND PROD.CDGRPR  = '" + EscapaSql(this.CodElemento) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR)
            {
                extraWhere += " AND PROD.CDFORN  = '" + EscapaSql(this.CodElemento) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA)
            {
                extraWhere += " AND PROD.CDFORN  = '" + EscapaSql(this.CodElemento) + "'" +
                              "  AND PROD.CDFAM = '" + EscapaSql(this.FamiliaForn) + "' ";
            }
            // For a restrictive policy, items whose product and derivation appear in
            // TMVOPOCOMERCIALRESTRICAO for this policy (the table MD_PoliticaComercialRestricao
            // maps) are not counted.
            if (this.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.RESTRITIVA)
            {
                extraWhere += 
                    " AND NOT EXISTS ( SELECT 1 " +
                    "                    FROM TMVOPOCOMERCIALRESTRICAO RESTRICAO " +
                    "                   WHERE RESTRICAO.CDPROD = PROD.CDPROD " +
                    "                         AND RESTRICAO.CDDRV  = PROD.CDDRV " +
                    "                         AND RESTRICAO.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' )";
            }
            
            //No caso de brinde o valor do mínimo deve ser calculado em relação a toda política e não somente no grupo
            string sql;
            // The gift branch replaces the filter on this policy's code with a join to
            // TMVOPOCOMERCIAL, so it counts items under every policy whose IDTPPC is '1'.
            if (this.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.BRINDE)
            {
                 sql = " SELECT COUNT(ITE.CDPROD) AS NRO " +
                       "    FROM TMVSITE         ITE " +
                       "  INNER JOIN " +
                       "         TMVOPROD        PROD ON (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV)" +
                       " INNER JOIN " +
                       "         TMVOPOCOMERCIAL POC  ON (ITE.CDPOCO  = POC.CDPOCO)   "+
                       "    WHERE ITE.CDPED  = '" + EscapaSql(pedido.Codigo) + "' " +
                       "    	AND POC.IDTPPC = '1'"+ 
                               extraWhere;
           }
            else
            {
                sql = " SELECT COUNT(ITE.CDPROD) AS NRO " +
                       "    FROM TMVSITE  ITE " +
                       " INNER JOIN " +
                       "         TMVOPROD PROD ON (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV) "+
                       "  WHERE ITE.CDPED  = '" + EscapaSql(pedido.Codigo) + "' " +
                       "    AND ITE.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' " +
                               extraWhere;
            }
            // Executa SQL
            int nro = 0;
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                nro = dr.FieldByName("NRO").AsInteger;
            }
            dr.Close(); dr.Dispose();
            // Example: NroMinimo 3 and 2 matching items gives false; 3 or more gives true.
            return (this.NroMinimo <= nro);
        }

        internal bool NroMinimoGruposAtingido(MD_Pedido pedido)
        {
            // Counts distinct product groups among the order's items under this policy; supplier
            // types also filter by supplier, and FORNECEDOR_FAMILIA also filters by family, while
            // other types add no filter.
            String sql = 
            " SELECT COUNT(DISTINCT PROD.CDGRPR) AS NRO " +
            "  FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON  "+
            "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV) " +
            " WHERE ITE.CDPED = '" + EscapaSql(pedido.Codigo) + "' " +
            "       AND ITE.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' " +
                    ((this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR || this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA) ?
            " AND PROD.CDFORN = '" + EscapaSql(this.CodElemento) + "' " : "") +
                    ((this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA) ?
            "AND PROD.CDFAM = '" + EscapaSql(this.FamiliaForn) + "' " : "");
            // Executa SQL
            int nro = 0;
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                nro = dr.FieldByName("NRO").AsInteger;
            }
            dr.Close(); dr.Dispose();
            // Example: QtdMinGrupoOuFamilia 2 with items from groups A, A and B gives a count of
            // 2, so the result is true.
            return (this.QtdMinGrupoOuFamilia <= nro);
        }

        /// <summary>
        /// Same query and filters as NroMinimoGruposAtingido, but counts distinct families (CDFAM)
        /// and compares the result with the same threshold.
        /// </summary>
        internal bool NroMinimoFamiliasAtingido(MD_Pedido pedido)
        {
            String sql =
            " SELECT COUNT(DISTINCT PROD.CDFAM) AS NRO " +
            "  FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON  " +
            "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV) " +
            " WHERE ITE.CDPED = '" + EscapaSql(pedido.Codigo) + "' " +
            "       AND ITE.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' " +
                    ((this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR || this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA) ?
            " AND PROD.CDFORN = '" + EscapaSql(this.CodElemento) + "' " : "") +
                    ((this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA) ?
            "AND PROD.CDFAM = '" + EscapaSql(this.FamiliaForn) + "' " : "");
            // Executa SQL
            int nro = 0;
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                nro = dr.FieldByName("NRO").AsInteger;
            }
            dr.Close(); dr.Dispose();
            // Example: threshold 3 with items from families X and Y gives a count of 2, so the
            // result is false.
            return (this.QtdMinGrupoOuFamilia <= nro);
        }

        /// <summary>
        /// Sums the sold quantity (QTDVND) of the order's items under this element and checks that
        /// the sum lies within the inclusive range from QtdTotalMin to QtdTotalMax.
        /// </summary>
        internal bool QtdMinimaMaximaAtingido(MD_Pedido pedido)
        {
            // Built the same way as in NroMinimoItensAtingido: a type filter plus the restriction
            // exclusion for restrictive policies.
            String extraWhere = "";
            if (this.TipoElemento == EN_IdfElementoPoliticaComercial.PRODUTO)
            {
                extraWhere += " AND PROD.CDPROD = '" + EscapaSql(this.CodElemento) + "'" +
                              "  AND PROD.CDDRV = '" + EscapaSql(this.DerivacaoProd) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.GRUPO_PRODUTO)
            {
                extraWhere += " AND PROD.CDGRPR  = '" + EscapaSql(this.CodElemento) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR)
            {
                extraWhere += " AND PROD.CDFORN  = '" + EscapaSql(this.CodElemento) + "' ";
            }
            else if (this.TipoElemento == EN_IdfElementoPoliticaComercial.FORNECEDOR_FAMILIA)
            {
                extraWhere += " AND PROD.CDFORN  = '" + EscapaSql(this.CodElemento) + "'" +
                              "  AND PROD.CDFAM = '" + EscapaSql(this.FamiliaForn) + "' ";
            }
            if (this.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.RESTRITIVA)
            {
                extraWhere +=
                    " AND NOT EXISTS ( SELECT 1 " +
                    "                    FROM TMVOPOCOMERCIALRESTRICAO RESTRICAO " +
                    "                   WHERE RESTRICAO.CDPROD = PROD.CDPROD " +
                    "                         AND RESTRICAO.CDDRV  = PROD.CDDRV " +
                    "                         AND RESTRICAO.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' )";
            }
            
            string sql;
            // As in the item count, a gift policy sums over every policy whose IDTPPC is '1', not
            // only this policy's code.
            if (this.PoliticaComercial.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.BRINDE)
            {
                 sql = " SELECT SUM(ITE.QTDVND) AS QTD " +
                       "    FROM TMVSITE         ITE " +
                       "                             " +
                       " INNER JOIN  " +
                       "         TMVOPROD        PROD ON (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV)" +
                       " INNER JOIN" +
                       "         TMVOPOCOMERCIAL POC  ON (ITE.CDPOCO  = POC.CDPOCO) "+
                       "   WHERE  ITE.CDPED = '" + EscapaSql(pedido.Codigo) + "' " +
                       "    AND POC.IDTPPC =  '1' " +
                              extraWhere;
            }else{

            sql = " SELECT SUM(ITE.QTDVND) AS QTD " +
                  "  FROM TMVSITE ITE INNER JOIN TMVOPROD PROD ON   " +
                  "                 (PROD.CDPROD = ITE.CDPROD AND PROD.CDDRV = ITE.CDDRV) " +
                  " WHERE ITE.CDPED = '" + EscapaSql(pedido.Codigo) + "' " +
                  "       AND ITE.CDPOCO = '" + EscapaSql(this.PoliticaComercial.Codigo) + "' " +
                         extraWhere ;
            }
            // Executa SQL
            int qtd = 0;
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                qtd = dr.FieldByName("QTD").AsInteger;
            }
            dr.Close(); dr.Dispose();
            // Example: min 10 and max 50 accept a sum of 10 or 50 and reject 51; if QtdTotalMax
            // stays 0, any positive sum fails.
            return (this.QtdTotalMax >= qtd && this.QtdTotalMin <= qtd);
        }
    }
}
