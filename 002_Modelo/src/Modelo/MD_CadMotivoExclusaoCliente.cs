using Persistencia;
using System.Landix;

namespace Modelo
{
	/// <summary>
	/// Motivos de exclusão de cliente (TMVOMOTEXCCLI), que a tela de exclusão lista; o motivo
	/// escolhido é gravado em TMVSMECL por MD_MotivoExclusaoCliente.
	/// </summary>
	public class MD_CadMotivoExclusaoCliente : ModelBase
	{
		private string _codigo = "0";
		private string _descricao = "";

		public MD_CadMotivoExclusaoCliente() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOMOTEXCCLI");
			this.MappingTable.AddField("CDMOT","_codigo",true,false);
			this.MappingTable.AddField("DSMOT","_descricao",false, false);
		}
	}
}
