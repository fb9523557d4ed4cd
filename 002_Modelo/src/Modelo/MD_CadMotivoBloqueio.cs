/*
 * Maps blocking-reason codes and descriptions to TMVOBQ. The code constructor sets Codigo through
 * its setter, which flags the field with IncField, before Load reads the record. That relies on
 * the MappingTable already built by the parameterless constructor.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
	public class MD_CadMotivoBloqueio : ModelBase
	{
		private string _codigo = "0";
		public string Codigo
		{
			get { return _codigo; }
			set
			{
				_codigo = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
			}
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

		public MD_CadMotivoBloqueio() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOBQ");
			this.MappingTable.AddField("CDBLOQ","_codigo",true,true);
			this.MappingTable.AddField("DSBLOQ","_descricao",false, false);
		}

		public MD_CadMotivoBloqueio (string codigo) : this()
		{
			Codigo = codigo;
			Load();
		}

	}
}
