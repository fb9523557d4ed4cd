/*
 * Maps a link between a payment condition and a price table onto table TMVOCNDPGTOTAB, together
 * with a charge percentage and an offer flag. The two-object constructor assigns both sides
 * through their setters before calling Load. Each side is built lazily from its stored code, and
 * the offer flag is read-only.
 */
using Persistencia;

namespace Modelo
{
    public class MD_CondicaoPagamentoXTabelaPreco : ModelBase
    {
		private MD_CondicaoPagamento _condicaoPagamento;
        private MD_CadTabelaPrecos _tabPreco;

        private string _codCondicaoPagamento = "0";
        private string _codTabPreco = "0";
        private decimal _percEncargo;
        private string _idfPermiteOferta = "0";

        public MD_CondicaoPagamentoXTabelaPreco() : base( Conexao.Connection )
		{
            MappingTable = new MappingTable("TMVOCNDPGTOTAB");
            MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", true, true);
            MappingTable.AddField("CDTAB", "_codTabPreco", true, true);
            MappingTable.AddField("PCENC", "_percEncargo", false, true);
            MappingTable.AddField("IDCPPO", "_idfPermiteOferta", false, true);
		}

		
		public MD_CondicaoPagamentoXTabelaPreco( MD_CondicaoPagamento condPgto, MD_CadTabelaPrecos tabPreco ) : this()
		{
			// Both arguments must be non-null, because each setter reads the argument's Codigo
			// before Load is called.
			CondicaoPagamento = condPgto;
			TabPreco = tabPreco;
			Load();
		}


        public MD_CondicaoPagamento CondicaoPagamento { 
			get 
			{ 
				if( _condicaoPagamento == null )
				{
					_condicaoPagamento = new MD_CondicaoPagamento( _codCondicaoPagamento );
				}

				return _condicaoPagamento; 
			}
			set 
			{ 
				_condicaoPagamento = value; 
				_codCondicaoPagamento = _condicaoPagamento.Codigo; 
				
				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codCondicaoPagamento"; } ).
					IncField = true;
			} 
		}


        public MD_CadTabelaPrecos TabPreco
        {
			get 
			{ 
				// The price table is built once from _codTabPreco and reused afterwards, even if
				// the code changes later by a route other than the setter.
				if( _tabPreco == null )
				{
					_tabPreco = new MD_CadTabelaPrecos( _codTabPreco );
				}

				return _tabPreco; 
			}
			set 
			{ 
				_tabPreco = value; 
				_codTabPreco = _tabPreco.Codigo; 
				
				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codTabPreco"; } ).
					IncField = true;
			} 
        }


        public decimal PercEncargo {
            get {
                return _percEncargo;
            }
            set {
                _percEncargo=value;


                MappingTable.
                    Fields.
                    Find( delegate( TableField p ){ return p.Atributo == "_percEncargo"; } ).
                    IncField = true;

            }
        }


        public bool IdfPermiteOferta {
            get {
                // True only when the stored value is exactly "1". The default "0", or any other
                // value, reads as false, and there is no setter.
                return _idfPermiteOferta == "1";
            }
        }
    }
}
