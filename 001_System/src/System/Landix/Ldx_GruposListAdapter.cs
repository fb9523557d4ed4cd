/*
 * Builds a flattened, grouped list from one data table: groups are registered, Criar is called
 * once, and only then can the list be shown. Criar walks the rows once, giving a group (and its
 * header) a new list position whenever its main column changes or an earlier group changed,
 * mapping each position to a data table row and closing aggregate runs at those boundaries.
 * GetView then finds the group that owns a position, moves the data table to the mapped row and
 * lets the group fill the inflated layout. A footer, if set, takes the last position and shows
 * totals over all rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using System.Landix;

namespace System.Landix {
	
	public class Ldx_GruposListAdapter : BaseAdapter
	{
		Android.Content.Context _context;
		Ldx_DbDataTable _dataTable;
		List<Ldx_Grupo> _grupos;
		LayoutInflater _inflater;
		Ldx_Grupo _rodape;
		/// <summary>
		/// Number of list positions, set only by Criar; it stays 0 until then.
		/// </summary>
		int _count;
		
		/// <summary>
		/// Set by Criar; afterwards new groups, a footer and a second Criar are refused because the
		/// position map is already built.
		/// </summary>
		bool _criarExecutado;
		
		public bool TemRodape{
			get{
				return _rodape != null;
			}
		}
		
		public Ldx_GruposListAdapter (Android.Content.Context context, Ldx_DbDataTable dataTable) : base()
		{
			_grupos = new List<Ldx_Grupo>();
			_context = context;
			_dataTable = dataTable;
			_rodape = null;
			_inflater = (LayoutInflater)context.GetSystemService("layout_inflater");
		}
		public void AdicionaGrupo(Ldx_Grupo group){
			if(_criarExecutado)
				throw new ApplicationException("Impossivel adicionar grupo apos execução do metodo criar()");
			if(group.ColunaPrincipal == null)
				throw new ApplicationException("Grupo deve ter uma coluna principal!");
			_grupos.Add(group);
		}
		public void AdicionaRodape(Ldx_Grupo rodape){
			if(_criarExecutado)
				throw new ApplicationException("Impossivel adicionar rodapé apos execução do metodo criar()");
			_rodape = rodape;
		}
		#region implemented abstract members of BaseAdapter

		public override Java.Lang.Object GetItem (int position)
		{
			// Rows are resolved through GetGrupoDaPosicao and the data table instead of item
			// objects.
			throw new NotImplementedException("Não utilizar!");
		}

		public override long GetItemId (int position)
		{
			return position;
		}
		
		public Ldx_Grupo GetGrupoDaPosicao(int posicaoNaLista){
			// The range check uses Count, so every position fails before Criar runs.
			if(posicaoNaLista >= Count)
				throw new ArgumentException("Posição invalida, posição:" + posicaoNaLista + ". Intervalo de posições:[0, " + _count + ")");
			
			// The footer owns the last position and is tested before the groups.
			if(TemRodape && posicaoNaLista == Count -1)
				return _rodape;
			
			// Linear search in group order, checking each group and then its header.
			foreach(var grupo in _grupos)
			{
				if(grupo.EstaPresenteNaLista(posicaoNaLista))
					return grupo;
				if(grupo.TemCabecalho && grupo.Cabecalho.EstaPresenteNaLista(posicaoNaLista))
					return grupo.Cabecalho;
			}
			
			throw new ApplicationException("Grupo não encontrado!");
		}

		public override View GetView (int posicaoNaLista, View convertView, ViewGroup parent)
		{
			View v = convertView;
			
			Ldx_Grupo grupo = GetGrupoDaPosicao(posicaoNaLista);
			
			// A recycled view is reused only if its Id matches the group's layout id; otherwise
			// the layout is inflated again.
			if (v == null || v.Id !=grupo.XmlId)
            {
				v = _inflater.Inflate(grupo.XmlId, null);
			}
			// Moves the data table to the row mapped to this position before the fields read from
			// it.
			_dataTable.Position = grupo.GetPosicaoNoDataTable(posicaoNaLista);
			grupo.Customiza(v, _dataTable,posicaoNaLista);
			return v;
		}

		public override int Count {
			get {
				return _count;
			}
		}

		public override bool IsEmpty {
			get{ return Count == 0;}
		}
		#endregion
		
		
		
		
		
		
		
		/// <summary>
		/// Example with group A having a header and group B, rows (1,x), (1,y), (2,y): the first
		/// row gives header 0, A 1, B 2; the second only B 3; the third A 4 and, because A changed,
		/// B 5 although B kept y. After the first row a header is added only when a group earlier
		/// in the list changed on the same row. With a footer Count is 7.
		/// </summary>
		public void Criar(){
			if(_criarExecutado)
				throw new ApplicationException("Metodo criar foi executado 2 vezes!");
			_criarExecutado = true;
			
			int qtdGrupos = _grupos.Count;
			
			if(qtdGrupos == 0)
				throw new ApplicationException("Relatório sem grupos!");
			
			int posicaoNaLista = 0;
			
			if(_dataTable.First())
			{
				foreach(var grupo in _grupos)
				{
					if(grupo.TemCabecalho){
						grupo.Cabecalho.AdicionaPosicao(posicaoNaLista, 0);
						posicaoNaLista++;
					}
					grupo.AdicionaPosicao(posicaoNaLista, 0);
					grupo.UltimoValor = _dataTable.FieldByName(grupo.ColunaPrincipal.ColumnName).AsString;
					if(grupo.TemSoma)
						grupo.IniciaSoma(posicaoNaLista, _dataTable);
					posicaoNaLista++;
				}

				if(TemRodape && _rodape.TemSoma)
					_rodape.IniciaSoma(0, _dataTable);
				
				bool adicionaCabecalho = false;
				int posicaoDataTable = 0;
				string valorCorrente;
				while(_dataTable.Next())
				{
					posicaoDataTable++;
					adicionaCabecalho = false;
					foreach(var grupo in _grupos){
						valorCorrente = _dataTable.FieldByName(grupo.ColunaPrincipal.ColumnName).AsString;
						// Once one group changes, adicionaCabecalho forces every later group in
						// the list to start a new row too.
						if(adicionaCabecalho || grupo.UltimoValor != valorCorrente){
							if(adicionaCabecalho && grupo.TemCabecalho)
							{
								grupo.Cabecalho.AdicionaPosicao(posicaoNaLista, posicaoDataTable);
								posicaoNaLista++;
							}
							grupo.UltimoValor = valorCorrente;
							adicionaCabecalho = true;
							grupo.AdicionaPosicao(posicaoNaLista, posicaoDataTable);
							if(grupo.TemSoma)
							{
								// Closes the previous run before starting the new one at this
								// position.
								grupo.FinalizaSoma();
								grupo.IniciaSoma(posicaoNaLista, _dataTable);
							}
							posicaoNaLista++;
						}
						else if(grupo.TemSoma)
						{
							grupo.AtualizaSoma(_dataTable);
						}
						
						// On the last record the current run is closed, whether it just started or
						// was continuing.
						if(grupo.TemSoma && _dataTable.Position == _dataTable.RecordCount -1)
							grupo.FinalizaSoma();
					}					
					if(TemRodape && _rodape.TemSoma)
					{
						_rodape.AtualizaSoma(_dataTable);
						if(_dataTable.Position == _dataTable.RecordCount -1)
							_rodape.FinalizaSoma();
					}
				}
				// With a single record the loop never runs, so the runs opened on the first row
				// are closed here.
				if(_dataTable.RecordCount == 1)
				{
					foreach(var grupo in _grupos)
						if(grupo.TemSoma)
							grupo.FinalizaSoma();
					if(TemRodape && _rodape.TemSoma)
						_rodape.FinalizaSoma();
				}
			}
			// The footer slot is added after the last line when the list is not empty.
			if(posicaoNaLista > 0 && TemRodape)
			{
				posicaoNaLista++;
			}
			_count = posicaoNaLista;
		}
	}
	
}
