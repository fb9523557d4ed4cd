/*
 * Maps a link between a payment condition code and a payment form code onto table
 * TMVOCNDPGTOFORMAS. Both codes are registered with the same flags. Each side is exposed as a
 * model object that is built lazily from its code. Assigning an object copies its Codigo into the
 * field and flags the mapping entry.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_CondicaoPagamentoXFormaPagamento : ModelBase
    {
        /// <summary>
        /// The defaults "-1" and "0" are the codes used to build the related objects if the getters
        /// are read before anything is assigned.
        /// </summary>
        protected string _codCondicaoPagamento = "-1"; 
        protected string _codFormaPagamento = "0"; 

		private MD_CondicaoPagamento _condicaoPagamento;

		private MD_FormaPagamento _formaPagamento;

        public MD_CondicaoPagamentoXFormaPagamento() : base( Conexao.Connection )
		{
            MappingTable = new MappingTable("TMVOCNDPGTOFORMAS");
            MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", true, true);
            MappingTable.AddField("CDFRM", "_codFormaPagamento", true, true);
		}

        public MD_CondicaoPagamento CondicaoPagamento
        {
            get
            {
                // Built once from the stored code and then cached. A later change to the code
                // through anything other than the setter leaves the old object in place.
                if( _condicaoPagamento == null )
                    _condicaoPagamento = new MD_CondicaoPagamento( _codCondicaoPagamento );

                return _condicaoPagamento;
            }
            set
            { 
                _condicaoPagamento = value;
                // The value must be non-null, since its Codigo is read at once to keep the mapped
                // column in step.
                _codCondicaoPagamento = _condicaoPagamento.Codigo;

                MappingTable.
                    Fields.
                    Find( delegate( TableField p ){ return p.Atributo == "_codCondicaoPagamento"; } ).
                    IncField = true;
            }
        }

        public MD_FormaPagamento FormaPagamento
        {
            get
            {
                if( _formaPagamento == null )
                    _formaPagamento = new MD_FormaPagamento( _codFormaPagamento );

                return _formaPagamento;
            }
            set
            { 
                _formaPagamento = value;
                _codFormaPagamento = _formaPagamento.Codigo;

                MappingTable.
                    Fields.
                    Find( delegate( TableField p ){ return p.Atributo == "_codFormaPagamento"; } ).
                    IncField = true;
            }
        }
    }
}
