/*
 * Maps TMVOMOTTIPPED, with CDMTTP as key and DSMTTP as description, onto this model. Each setter
 * flags its mapped field through IncField. The code constructor sets the key through Codigo and
 * then calls Load.
 */
using Persistencia;

namespace Modelo
{
	public class MD_CadMotivoTipoPedido  : ModelBase
	{
		private string _codigo = "0";
		private string _descricao = "";
		
		public string Codigo {
			get { return _codigo; }
			set { 
				_codigo = value; 
				MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
			}
		}

		public string Descricao {
			get { return _descricao; }
			set { 
				_descricao = value;
				MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
			}
		}

		
		public MD_CadMotivoTipoPedido() : base(Conexao.Connection) {
			MappingTable = new MappingTable("TMVOMOTTIPPED");
			MappingTable.AddField("CDMTTP", "_codigo", true, true);
			MappingTable.AddField("DSMTTP", "_descricao", false, false);
		}
		
		/// <summary>
		/// Codigo is assigned through the property so the key field is flagged before Load runs.
		/// </summary>
		public MD_CadMotivoTipoPedido(string codigo): this() {
			Codigo = codigo;
			Load();
		}
		
		
	}
}
