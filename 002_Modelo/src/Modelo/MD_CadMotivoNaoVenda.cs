/*
 * Maps no-sale reasons to TMVOMOTNVENDA, and the code constructor sets the key before calling
 * Load.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
	public class MD_CadMotivoNaoVenda : ModelBase
	{
		private string _codigo = "0";
		public string Codigo
		{
			get { return _codigo; }
			// Unlike Descricao, this setter only stores the value and leaves the mapping's
			// IncField flag alone.
			set { _codigo = value; }
		}

		private string _descricao = "";
		public string Descricao
		{
			get { return _descricao; }
			set 
			{
				_descricao = value; 
				this.MappingTable.Fields.Find(p=> p.Atributo =="_descricao").IncField=true;
			}
		}

		public MD_CadMotivoNaoVenda() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOMOTNVENDA");
			this.MappingTable.AddField("CDMOT","_codigo",true,false);
			this.MappingTable.AddField("DSMOT","_descricao",false, false);
		}

		public MD_CadMotivoNaoVenda (string codigo) : this()
		{
			Codigo = codigo;
			Load();
		}

	}
}
