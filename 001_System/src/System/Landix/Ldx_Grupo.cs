/*
 * Defines report groups for a grouped Android list: each Ldx_Grupo holds a layout id, an ordered
 * set of fields and a map from list positions to data table rows. The fields come in three kinds,
 * all derived from LDX_GrupoCampo: fixed labels, plain column values and running aggregates.
 * Ldx_GruposListAdapter fills the position map and drives the aggregate calls in the order
 * IniciaSoma, then AtualizaSoma for each following row of the same run, then FinalizaSoma. When a
 * row is drawn, Customiza writes every field's formatted text into its TextView and then raises
 * CriaItem.
 */
using System;
using System.Collections.Generic;
using System.Landix;
using Android.Views;

namespace System.Landix {
	/// <summary>
	/// Base for fields shown in a group row; each subclass supplies only the raw text, while this
	/// class finds the TextView and applies the inherited formatting.
	/// </summary>
	internal abstract class LDX_GrupoCampo : Ldx_ListAdapterField {
		internal LDX_GrupoCampo(int textViewId, String columnName, String substituiVazio,Ldx_ListAdapterField.ENB_Format formato, int casasDecimais):
			base(textViewId, columnName, substituiVazio,formato, casasDecimais) {
		}

		/// <summary>
		/// Returns the unformatted text for the row; position is the list position, not the data
		/// table row.
		/// </summary>
		internal abstract String TextoParaTextView(Ldx_DbDataTable datatable, int position);

		public void CustomizaCampo(Android.Views.View view,Ldx_DbDataTable datatable, int position) {
			Android.Widget.TextView tvCampo;
			// The inflated layout may itself be the TextView, so the view's own id is checked
			// before searching its children.
			if(view.Id==this.ResourceID)
				tvCampo = (Android.Widget.TextView)view;
			else
				tvCampo= view.FindViewById<Android.Widget.TextView>(this.ResourceID);
			
			string texto = this.TextoParaTextView(datatable, position);
			
			// A null from TextoParaTextView becomes the configured substitute; any other text goes
			// through the field's format.
			tvCampo.Text=this.FormataValor(texto);
		}
	}

	/// <summary>
	/// The label text is kept in ColumnName and returned as it is, so no data table lookup happens.
	/// </summary>
	internal class CampoLabel: LDX_GrupoCampo {
		internal CampoLabel(int textViewId, String texto) :
			base(textViewId, texto, "",Ldx_ListAdapterField.ENB_Format.NONE, 0) {
		}

		internal override string TextoParaTextView(Ldx_DbDataTable datatable, int position) {
			return this.ColumnName;
		}
		public override string ToString() {
			return "Label: "+this.ColumnName;
		}
	}
	internal class CampoBD : LDX_GrupoCampo {
		internal CampoBD(int textViewId, String columnName, String substituiVazio,Ldx_ListAdapterField.ENB_Format formato, int casasDecimais) :
			base(textViewId, columnName, substituiVazio,formato, casasDecimais) {
		}

		internal override string TextoParaTextView(Ldx_DbDataTable datatable, int position) {
			// Reads the column from whatever row the data table currently points at; the adapter
			// positions it before drawing.
			return datatable.FieldByName(this.ColumnName).AsString;
		}
		public override string ToString() {
			return "Coluna: "+this.ColumnName;
		}
	}

	/// <summary>
	/// Aggregates one column over each run of rows that share a group value, keeping one result per
	/// list position where the group appears.
	/// </summary>
	internal class CampoSomaDB : LDX_GrupoCampo {

		/// <summary>
		/// Finished results, appended by FinalizaSoma in creation order and searched linearly by
		/// list position.
		/// </summary>
		List<IndexSomas>  _listaSomas = new List<IndexSomas>();
		/// <summary>
		/// List position of the run being accumulated, recorded by IniciaSoma.
		/// </summary>
		internal int                 _varPosicaoListaSoma;
		ENB_TipoSoma      _tipoSoma;
		/// <summary>
		/// Running value: for COUNT the number of value changes, otherwise the sum, maximum or
		/// minimum.
		/// </summary>
		decimal           _varSoma;
		/// <summary>
		/// Previous row's text, used only by COUNT.
		/// </summary>
		private string          _varUltimoValor;

		internal CampoSomaDB(int textViewId, string nomeColuna, string replaceNull, Ldx_ListAdapterField.ENB_Format format, int casasDecimais, ENB_TipoSoma tipoSoma)
			: base(textViewId, nomeColuna, replaceNull, format, casasDecimais)
		{			
			this._tipoSoma = tipoSoma;
		}

		/// <summary>
		/// Starts a new run at the current row: COUNT starts at 1 and remembers the text, while the
		/// other kinds start from the row's decimal, so MIN and MAX seed from the first value
		/// rather than from zero.
		/// </summary>
		internal void IniciaSoma(int posicaoLista, Ldx_DbDataTable datatable) {
		    this._varPosicaoListaSoma = posicaoLista;
			Ldx_Object obj = datatable.FieldByName(this.ColumnName);
			if(ENB_TipoSoma.COUNT == this._tipoSoma)
			{
				
				this._varUltimoValor = obj.AsString;
				this._varSoma=1;
			}else{
				this._varSoma=obj.AsDecimal;
			}
		}

		internal void AtualizaSoma(Ldx_DbDataTable _dataTable) {
			Ldx_Object obj = _dataTable.FieldByName(this.ColumnName);
			if(this._tipoSoma == ENB_TipoSoma.COUNT)
			{
				// COUNT increments only when the text differs from the previous row's, so it
				// counts changes between consecutive rows: values a, a, b, a give 3.
				if(this._varUltimoValor != obj.AsString)
				{
					this._varUltimoValor = obj.AsString;
					_varSoma++;
				}
				return;
			}
			decimal valor = obj.AsDecimal;
			// Any kind not listed here leaves the running value untouched.
			switch(this._tipoSoma)
			{
			case ENB_TipoSoma.SUM:
				this._varSoma += valor;
				break;
			case ENB_TipoSoma.MAX:
				if(this._varSoma<valor)
					this._varSoma=valor;
				break;
			case ENB_TipoSoma.MIN:
				if(this._varSoma>valor)
					this._varSoma=valor;
				break;
			}
		}

		internal void FinalizaSoma() {
			// Must close each run; without it SomaDaPosicao cannot find the run's position and
			// throws.
			this._listaSomas.Add(new IndexSomas(){PosicaoNaLista=this._varPosicaoListaSoma ,Soma=_varSoma});
		}
		
		private decimal SomaDaPosicao(int posicaoNaLista){
			foreach(var indexSoma in this._listaSomas)
			{
				if(indexSoma.PosicaoNaLista == posicaoNaLista)
					return indexSoma.Soma;
			}
			// Fallback for a single result stored at position 0: the footer's sum is started at
			// position 0 but drawn at the last list position, so any position returns that lone
			// value.
			if(this._listaSomas.Count == 1 && this._listaSomas[0].PosicaoNaLista == 0)
				return this._listaSomas[0].Soma;
			else
				throw new ApplicationException("Nao existe soma para a posição " + posicaoNaLista);
		}

		internal override string TextoParaTextView(Ldx_DbDataTable datatable, int posicaoNaLista) {
			// The decimal is wrapped in Ldx_Object for its string conversion before the inherited
			// formatting runs.
			return (new Ldx_Object(this.SomaDaPosicao(posicaoNaLista))).AsString;
		}
		public override string ToString() {
			return "Soma: ColunaSoma:"+this.ColumnName;
		}
	}
	/// <summary>
	/// Describes one kind of list row: layout id, fields, optional header group and the list
	/// positions it occupies.
	/// </summary>
	public class Ldx_Grupo {
		private int _xmlId;
		private List<Ldx_ListAdapterField> _colunas;
		private List<LinkListaDataTable> _posicoesNaLista;
		private bool _temSoma;
		
		public int XmlId {
			get {
				return _xmlId;
			}
		}
		
		
		public bool TemSoma {
			get {
				return _temSoma;
			}
		}		
		
		/// <summary>
		/// The column whose value change starts a new row of this group; the adapter refuses groups
		/// without it.
		/// </summary>
		internal CampoBD  ColunaPrincipal {
			get;
			set;
		}
		
		public Ldx_Grupo Cabecalho {
			get;
			set;
		}
		
		public bool TemCabecalho {
			get {
				return Cabecalho != null;
			}
		}
		
		
		/// <summary>
		/// Text of ColunaPrincipal at the last row compared, kept by the adapter while it builds
		/// the list.
		/// </summary>
		internal string UltimoValor {
			get;
			set;
		}
		
		
		public string Nome {
			get;
			set;
		}
		
		public Ldx_Grupo(int xmlId)
		{
			this._xmlId = xmlId;
			this._temSoma = false;
			this._colunas = new List<Ldx_ListAdapterField>();
			this.ColunaPrincipal = null;
			this._posicoesNaLista = new List<LinkListaDataTable>();
		}

        public void SetColunaPrincipal(int textviewId, String nomeColuna, String substituiVazio, Ldx_ListAdapterField.ENB_Format formato, int casasDecimais)
		{
			// Only one main column is allowed; it is also added to the displayed fields.
			if(this.ColunaPrincipal != null)
				throw new ApplicationException("Grupo só pode tem uma coluna principal");
			this.ColunaPrincipal = new CampoBD(textviewId, nomeColuna, substituiVazio, formato, casasDecimais);
			this._colunas.Add(this.ColunaPrincipal);
			
		}
		
		public void SetColunaPrincipal(int textviewId, String nomeColuna)
		{
			this.SetColunaPrincipal(textviewId, nomeColuna, "", Ldx_ListAdapterField.ENB_Format.NONE, 0);
		}
		
		public void AdicionaColunaDeBanco(int textviewId, String nomeColuna, String substituiVazio, Ldx_ListAdapterField.ENB_Format formato, int casasDecimais) 
		{
			this._colunas.Add(new CampoBD(textviewId, nomeColuna, substituiVazio, formato, casasDecimais));
		}
		
		public void AdicionaColunaDeBanco(int textviewId, String nomeColuna)
		{
			this.AdicionaColunaDeBanco(textviewId, nomeColuna, "", Ldx_ListAdapterField.ENB_Format.NONE, 0);
		}
		
		public void AdicionaColunaDeSoma(int textviewId, String nomeColuna, String substituiVazio, Ldx_ListAdapterField.ENB_Format formato, int casasDecimais, ENB_TipoSoma tipoSoma) 
		{
			// TemSoma becomes true with the first aggregate field and lets the adapter skip the
			// aggregate calls for groups without one.
			this._temSoma = true;
			this._colunas.Add(new CampoSomaDB(textviewId, nomeColuna, substituiVazio, formato, casasDecimais, tipoSoma));
		}
		
		public void AdicionaLabel(int textviewId, String texto) 
		{
			this._colunas.Add(new CampoLabel(textviewId, texto));
		}
		
		internal void AdicionaPosicao(int posicaoLista, int posicaoDataTable)
		{
			this._posicoesNaLista.Add(new LinkListaDataTable(){PosicaoNaLista = posicaoLista, PosicaoNoDataTable = posicaoDataTable});
		}
		
		internal bool EstaPresenteNaLista(int posicaoNaLista)
		{
			// -1 is the not-found marker from GetPosicaoNoDataTable, never a valid data table row.
			return this.GetPosicaoNoDataTable(posicaoNaLista) != -1;
		}
		internal int GetPosicaoNoDataTable(int posicaoNaLista)
		{
			if(this._posicoesNaLista.Count > 0)
			{
				foreach(var link in this._posicoesNaLista)
				{
					if(link.PosicaoNaLista == posicaoNaLista)
						return link.PosicaoNoDataTable;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Fills every field in insertion order, then lets the CriaItem handler adjust the finished
		/// view; the data table must already sit on the row.
		/// </summary>
		internal void Customiza(Android.Views.View view,Ldx_DbDataTable datatable, int position){
			// Every entry is cast to LDX_GrupoCampo; SetColunaPrincipal and all the Adiciona
			// methods add subclasses of it.
			foreach(LDX_GrupoCampo campo in this._colunas){
				campo.CustomizaCampo(view, datatable, position);
			}
			if(this.CriaItem != null)
				this.CriaItem(this, view, position, datatable);
		}
		public override string ToString() {
			return "Ldx_Grupo: ColunaPrincipal:" + (ColunaPrincipal != null ? ColunaPrincipal.ToString() : "null") + "Colunas: " + _colunas + "Nome:" + Nome;
		}
		
		public event EditaItem CriaItem;
		
		/// <summary>
		/// Forwarded only to aggregate fields, so all aggregates of a group share the same run
		/// boundaries.
		/// </summary>
		internal void IniciaSoma(int posicaoNaLista,Ldx_DbDataTable dataTable){
			foreach(Ldx_ListAdapterField ldxlap in this._colunas)
			{
				if(ldxlap is CampoSomaDB)
				{
					((CampoSomaDB)ldxlap).IniciaSoma(posicaoNaLista,dataTable);
				}
			}
		}
		
		internal void FinalizaSoma()
		{
			foreach(Ldx_ListAdapterField ldxlap in this._colunas)
			{
				if(ldxlap is CampoSomaDB)
				{
					((CampoSomaDB)ldxlap).FinalizaSoma();
				}
			}
		}
		
		internal void AtualizaSoma(Ldx_DbDataTable dataTable){
			foreach(Ldx_ListAdapterField ldxlap in this._colunas)
			{
				if(ldxlap is CampoSomaDB)
				{
					((CampoSomaDB)ldxlap).AtualizaSoma(dataTable);
				}
			}
		}
	}
}
