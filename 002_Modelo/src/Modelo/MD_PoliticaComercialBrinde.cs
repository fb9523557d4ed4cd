/*
 * Models a row of TMVOPOCOMERCIALBRINDE that links a commercial policy to a product and derivation
 * with a QTBRIN quantity. The key codes are held as strings. The PoliticaComercial and Produto
 * properties create their objects from those codes on first read. Their setters copy the codes
 * back from the objects they are given. The two-argument constructor sets both links before Load,
 * so the three key fields are filled first.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PoliticaComercialBrinde : ModelBase
    {
        private MD_PoliticaComercial _politicaComercial;
        private MD_Produto _produto;
        private int _qtdBrinde;
        private string _codPoliticaComercial = "0";
        private string _codProduto = "0";
        private string _codDerivacao = "0";

        public MD_PoliticaComercial PoliticaComercial
        {
            get
            {
                if (_politicaComercial == null)
                {
                    // With no policy set, the stored code, "0" by default, is passed to the
                    // MD_PoliticaComercial(string) constructor, which calls Load on first access.
                    _politicaComercial = new MD_PoliticaComercial(_codPoliticaComercial);
                }

                return _politicaComercial;
            }
            set
            {
                _politicaComercial = value;
                _codPoliticaComercial = _politicaComercial.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codPoliticaComercial").IncField = true;
            }
        }  
        public MD_Produto Produto
        {
            get
            {
                if (_produto == null)
                {
                    _produto = new MD_Produto(_codProduto, _codDerivacao);
                }

                return _produto;
            }
            set
            {
                _produto = value;
                // The product's code and derivation are copied into the key fields, and both
                // mapping entries are flagged, since they form two parts of the row key.
                _codProduto = _produto.Codigo;
                _codDerivacao = _produto.CodDerivacao;
                MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
                MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }
        public int QtdBrinde
        {
            get
            {
                return _qtdBrinde;
            }
            set
            {
                _qtdBrinde = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtdBrinde").IncField = true;
            }
        }

        public MD_PoliticaComercialBrinde()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIALBRINDE");
            MappingTable.AddField("CDPOCO", "_codPoliticaComercial", true, true);
            MappingTable.AddField("CDPROD", "_codProduto", true, true);
            MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            MappingTable.AddField("QTBRIN", "_qtdBrinde", false, false);
        }
        public MD_PoliticaComercialBrinde(MD_PoliticaComercial politicaComercial, MD_Produto produto)
            : this()
        {
            // Both setters run before Load, so _codPoliticaComercial, _codProduto and
            // _codDerivacao already hold the given codes.
            this.PoliticaComercial = politicaComercial;
            this.Produto = produto;
            this.Load();
        }
    }
}
