/*
 * Maps freight settings per carrier to the TMVOFRETE table through the ModelBase mapping. The
 * constructor builds the MappingTable first. Each public setter then stores its value and sets
 * IncField on the mapped entry found by its backing-field name, so the setters only work once that
 * mapping exists. The code constructor fills the key field and then calls Load.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
	public class MD_CadFrete : ModelBase
	{
		private string _codTransportadora = "0";
		public string CodTransportadora
		{
			get { return _codTransportadora; }
			set
			{
				_codTransportadora = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_codTransportadora").IncField = true;
			}
		}

		private string _idfFretePorContaEmpresa = "0";
		public Boolean IdfFretePorContaEmpresa
		{
			// The flag is kept as the text "1" or "0", and any stored value other than "1" reads
			// as false.
			get { return _idfFretePorContaEmpresa == "1" ? true : false; }
			set
			{
				_idfFretePorContaEmpresa = value ? "1" : "0";
				this.MappingTable.Fields.Find(p => p.Atributo == "_idfFretePorContaEmpresa").IncField = true;
			}
		}

		private decimal _vlrMinimoPedido;
		public decimal VlrMinimoPedido
		{
			get { return _vlrMinimoPedido; }
			set
			{
				_vlrMinimoPedido = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_vlrMinimoPedido").IncField = true;
			}
		}

		private decimal _vlrMinimoFrete;
		public decimal VlrMinimoFrete
		{
			get { return _vlrMinimoFrete; }
			set
			{
				_vlrMinimoFrete = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_vlrMinimoFrete").IncField = true;
			}
		}

		private decimal _percMinimoFrete;
		public decimal PercMinimoFrete
		{
			get { return _percMinimoFrete; }
			set
			{
				_percMinimoFrete = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_percMinimoFrete").IncField = true;
			}
		}


		public MD_CadFrete() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOFRETE");
			this.MappingTable.AddField("CDTRAN", "_codTransportadora", true, true);
			this.MappingTable.AddField("IDFRTE", "_idfFretePorContaEmpresa", false, true);
			this.MappingTable.AddField("VLMIVE", "_vlrMinimoPedido", false, true);
			this.MappingTable.AddField("VLMIFR", "_vlrMinimoFrete", false, true);
			this.MappingTable.AddField("PCMIFR", "_percMinimoFrete", false, true);
		}

		public MD_CadFrete(string codigo) : this()
		{
			// The key is written straight to the field, so unlike the property setter this leaves
			// its IncField flag untouched before Load runs.
			this._codTransportadora = codigo;
			this.Load();
		}
	}
}
