/*
 * Maps one row of TMVOPOCOMERCIALRESTRICAO, which links a commercial policy to a product and
 * derivation and holds a percentage. The policy and the product are loaded on first read from the
 * stored codes unless a setter supplies them. The two-argument constructor sets both and then
 * calls Load. The NOT EXISTS filters in MD_PoliticaComercialElemento read this same table.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PoliticaComercialRestricao: ModelBase
    {
        private MD_PoliticaComercial _politicaComercial;
        private String _codPoliticaComercial = "0";
        private String _codProduto = "0";
        private String _codDerivacao = "0";
        private MD_Produto _produto;
        private decimal _percDescRest;

        /// <summary>
        /// Código da Política Comercial
        /// </summary>
        public MD_PoliticaComercial PoliticaComercial
        {
            get
            {
                // The object is built once from _codPoliticaComercial and then cached; a null
                // value passed to the setter throws when Codigo is read.
                if (_politicaComercial == null)
                {
                    _politicaComercial = new MD_PoliticaComercial(_codPoliticaComercial);
                }
                return _politicaComercial;
            }
            set
            {
                _politicaComercial = value;
                _codPoliticaComercial = _politicaComercial.Codigo;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codPoliticaComercial"; }).IncField = true;
            }
        }

        /// <summary>
        /// Código do Produto
        /// </summary>
        public MD_Produto Produto
        {
            get
            {
                if (_produto == null)
                {
                    // Built from both stored codes, which stay "0" until the setter or a load
                    // fills them.
                    _produto = new MD_Produto(_codProduto, _codDerivacao);
                }
                return _produto;
            }
            set
            {
                _produto = value;
                _codProduto = _produto.Codigo;
                // The product's code and derivation are both copied, because this table's rows are
                // identified by the pair.
                _codDerivacao = _produto.CodDerivacao;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codProduto"; }).IncField = true;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codDerivacao"; }).IncField = true;
            }
        }

        /// <summary>
        /// Percentual de Desconto Máximo
        /// </summary>
        public decimal PercDescRest
        {
            get { return _percDescRest; }
            set
            {
                _percDescRest = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_percDescRest"; }).IncField = true;
            }
        }

      
        public MD_PoliticaComercialRestricao()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIALRESTRICAO");
            // The three fields registered with true are exactly what the second constructor sets
            // before Load.
            MappingTable.AddField("CDPOCO", "_codPoliticaComercial", true);
            MappingTable.AddField("CDPROD", "_codProduto", true);
            MappingTable.AddField("CDDRV", "_codDerivacao", true);
            MappingTable.AddField("PCDSRT", "_percDescRest");
        }

        public MD_PoliticaComercialRestricao(MD_PoliticaComercial politicaComercial, MD_Produto produto)
            : this()
        {
            this.PoliticaComercial = politicaComercial;
            this.Produto = produto;
            this.Load();
        }
    }
}
