/*
 * Maps incoterm codes and descriptions to TMVOINCOTERM. The setters flag each changed field
 * through IncField, found by its exact backing-field name, so renaming a field means also renaming
 * it in the AddField and Find strings.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
	public class MD_CadIncoterm : ModelBase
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

		public MD_CadIncoterm() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOINCOTERM");
			this.MappingTable.AddField("CDINCO","_codigo",true,true);
			this.MappingTable.AddField("DSINCO","_descricao",false, false);
		}

		public MD_CadIncoterm (string codigo) : this()
		{
			Codigo = codigo;
			Load();
		}

	}
}
