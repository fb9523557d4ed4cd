/*
 * Models a TMVOTIPPEDCLI row linking an order type to a customer by their codes. Only the codes
 * are mapped fields. The related objects are built lazily from them and cached. The customer
 * constructor loads the row. SelecionaTiposPedido lists the customer's order types and can
 * restrict them by team.
 */
using System.Landix;
using Persistencia;


namespace Modelo
{
	public class MD_CadTipoPedidoCliente : ModelBase
	{
		private string _codTipoPedido = "0";
		private MD_CadTipoPedido _tipoPedido;
		private string _codigoCliente = "-1";
		private MD_Cliente _cliente;
		
		public MD_CadTipoPedido TipoPedido {
			get{
				// Rebuilds when the cached object's code no longer matches the stored one. For
				// example, if the stored code changes from "0" to "5", the next read builds
				// MD_CadTipoPedido("5").
				if ( _tipoPedido == null || _tipoPedido.Codigo != _codTipoPedido){
					_tipoPedido = new MD_CadTipoPedido(_codTipoPedido);
				}
				return _tipoPedido;
			}
			set{
				_tipoPedido = value;
				_codTipoPedido = _tipoPedido.Codigo;
				MappingTable.Fields.Find(p => p.Atributo == "_codTipoPedido").IncField = true;
			}
			
		}
		
		public MD_Cliente Cliente {
			get{
				// With no customer set, the default code "-1" makes this build MD_Cliente("-1").
				if ( _cliente == null || _cliente.Codigo != _codigoCliente){
					_cliente = new MD_Cliente(_codigoCliente);
				}
				return _cliente;
			}
			set{
				_cliente = value;
				_codigoCliente = _cliente.Codigo;
				MappingTable.Fields.Find(p => p.Atributo == "_codigoCliente").IncField = true;
			}
			
		}
		
		 
		
		public MD_CadTipoPedidoCliente() : base(Conexao.Connection)  {
			MappingTable = new MappingTable("TMVOTIPPEDCLI");
			MappingTable.AddField("CDTPPD", "_codTipoPedido", true, true);
			MappingTable.AddField("CDCL", "_codigoCliente", true, true);
			
		}
		
		public MD_CadTipoPedidoCliente(string codCliente ): this()  {
			// The setter copies the code into CDCL and flags it before Load.
			Cliente = new MD_Cliente(codCliente);
			Load();
		}
		
		public Ldx_DbDataTable SelecionaTiposPedido(string codEquipe){
			var sql = "";
			// Value 0 keeps only types linked through TMVOTABTIPPED to a table of team codEquipe
			// in TMVOTABEQP. Any other value lists every type linked to the customer. Both are
			// ordered by description.
			if ( MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoPedido == 0)
				sql = " SELECT P.CDTPPD, P.DSTPPD " +
					  " FROM TMVOTIPPEDCLI PC, TMVOTIPPED P " +
					  "WHERE PC.CDCL = '"+MD_CadGenerico.EscapaSql(Cliente.Codigo)+"' "+
					  "       AND PC.CDTPPD = P.CDTPPD " +
					  "       AND P.CDTPPD IN (SELECT P.CDTPPD " +
					  "                         FROM TMVOTIPPED P, " +
					  "                             TMVOTABEQP T, " +
					  "                             TMVOTABTIPPED TT " +
					  "                        WHERE T.CDEQP = '"+MD_CadGenerico.EscapaSql(codEquipe)+"' "+
					  "                              AND T.CDTAB = TT.CDTAB " +
					  "                              AND TT.CDTPPD = P.CDTPPD) " +
					  "ORDER BY P.DSTPPD ";
			else
				sql = " SELECT P.CDTPPD, P.DSTPPD " +
					  " FROM TMVOTIPPEDCLI PC, TMVOTIPPED P " +
					  "WHERE PC.CDCL = '"+MD_CadGenerico.EscapaSql(Cliente.Codigo)+"' "+
					  "       AND PC.CDTPPD = P.CDTPPD "+
					  "ORDER BY P.DSTPPD ";				
			return Conexao.Connection.SelectTable(sql);
		}
	}
}
