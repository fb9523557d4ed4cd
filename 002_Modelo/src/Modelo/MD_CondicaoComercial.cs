/*
 * Maps a commercial condition onto table TMVOCNDCOMERCIAL. A condition combines a code, a payment
 * condition and a price condition; the price condition is also an MD_CondicaoPagamento. The three
 * constructors that take arguments assign through the setters, which set IncField, before loading.
 * The full constructor calls Load, while the one- and two-argument forms call LoadSemChave. The
 * payment and price condition properties build their objects from the stored codes on first
 * access. SelecionaCondPreco queries the price conditions of a given commercial and payment
 * condition pair.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_CondicaoComercial : ModelBase
    {
        private string _codigo = "0";
        protected string _codCondicaoPagamento = "-1"; 
        protected string _codCondicaoPreco = "-1"; 
        private string _descricao = "";
        private decimal _percDesconto = 0;
        private decimal _percIncremento = 0;
        
		private MD_CondicaoPagamento _condicaoPagamento;

        private MD_CondicaoPagamento _condicaoPreco;

        
		public MD_CondicaoComercial() : base( Conexao.Connection )
		{
            MappingTable = new MappingTable("TMVOCNDCOMERCIAL");
            // CDCNCO, CDCNPG and CDCNPR are all registered with both flags set to true; DSCNCO has
            // only the second flag set.
            MappingTable.AddField("CDCNCO", "_codigo", true, true);
            MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", true, true);
            MappingTable.AddField("CDCNPR", "_codCondicaoPreco", true, true);
            MappingTable.AddField("DSCNCO", "_descricao", false, true);
            MappingTable.AddField("PCDSCM", "_percDesconto");
            MappingTable.AddField("PCINDO", "_percIncremento");
		}


		public MD_CondicaoComercial( string codigo, MD_CondicaoPagamento condPgto, MD_CondicaoPagamento condPgtoPreco ) : this()
		{
			// Both condition arguments must be non-null, because each setter reads the argument's
			// Codigo right away.
			Codigo = codigo;
			CondicaoPagamento = condPgto;
			CondicaoPreco = condPgtoPreco;
			Load ();
        }



        public MD_CondicaoComercial(string codigo)
            : this()
        {
            Codigo = codigo;

            // Only the code is set here, so the two condition codes keep their "-1" defaults
            // unless LoadSemChave changes them.
            LoadSemChave();
        }

        public MD_CondicaoComercial(string codigo, MD_CondicaoPagamento condPgto)
            : this()
        {
            Codigo = codigo;
            CondicaoPagamento = condPgto;

            LoadSemChave();
        }

		
        public string Codigo {
            get {
				return _codigo;
            }
            set {
				_codigo=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigo"; } ).
					IncField = true;

			}
        }


        public MD_CondicaoPagamento CondicaoPagamento { 
			get 
			{ 
				// The object is built once from _codCondicaoPagamento. If that field later changes
				// by any route other than this setter, the cached object is not rebuilt.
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

        public MD_CondicaoPagamento CondicaoPreco
        {
            get
            {
                if (_condicaoPreco == null)
                {
                    // Built from _codCondicaoPreco with MD_CondicaoPagamento, just like the
                    // payment condition getter, and it is likewise cached after the first access.
                    _condicaoPreco = new MD_CondicaoPagamento(_codCondicaoPreco);
                }

                return _condicaoPreco;
            }
            set
            {
                _condicaoPreco = value;
                _codCondicaoPreco = _condicaoPreco.Codigo;

                MappingTable.
                    Fields.
                    Find(delegate(TableField p) { return p.Atributo == "_codCondicaoPreco"; }).
                    IncField = true;
            }
        }

		public string Descricao {
			get {
				return _descricao;
			}
			set {
				_descricao=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_descricao"; } ).
					IncField = true;

			}
		}


        public decimal PercDesconto {
            get {
                return _percDesconto;
            }
            set {
                _percDesconto=value;


                MappingTable.
                    Fields.
                    Find( delegate( TableField p ){ return p.Atributo == "_percDesconto"; } ).
                    IncField = true;

            }
        }


        public decimal PercIncremento {
            get {
                return _percIncremento;
            }
            set {
                _percIncremento=value;


                MappingTable.
                    Fields.
                    Find( delegate( TableField p ){ return p.Atributo == "_percIncremento"; } ).
                    IncField = true;

            }
        }




        public static Ldx_DbDataTable SelecionaCondPreco(string codCondComercial, string codCondPgto)
        {
            // Joins each commercial condition's CDCNPR to the payment condition table to get its
            // description. Null arguments become empty strings and single quotes are doubled, so
            // "A'B" is sent as 'A''B'.
            string strSql = " SELECT CNDCOMERCIAL.CDCNPR, " +
                            "        CNDPGTO.DSCNPG " +
                            " FROM TMVOCNDCOMERCIAL CNDCOMERCIAL, TMVOCNDPGTO CNDPGTO " +
                            " WHERE CNDCOMERCIAL.CDCNPR = CNDPGTO.CDCNPG " + 
                            "   AND CNDCOMERCIAL.CDCNCO = '" + (codCondComercial ?? "").Replace("'", "''") + "' " + 
                            "   AND CNDCOMERCIAL.CDCNPG = '" + (codCondPgto ?? "").Replace("'", "''") + "' " +
                            " ORDER BY CNDCOMERCIAL.CDCNPR ";


            return Conexao.Connection.SelectTable(strSql, "TMVOCNDCOMERCIAL");
        }
    }
}
