/*
 * Loads the visible field settings of one table from TMVSCTCADCAMPOS into DTCAMPOS and answers,
 * for the current row, whether that field is required, editable or visible under the current
 * action. Callers position on a field with FiltraCampoAtual, read the CampoAtual methods, then
 * clear the filter with LimpaFiltroCampo.
 */
using System;
using System.Data;
using Persistencia;

namespace Modelo
{
	public class MD_CadGenerico : ModelBase
	{
		// Coluna de campo obrigatório em DTCAMPOS.
		public const string DEFINE_IDOBRI = "IDOBRI";
		/// <summary>
		/// Holds only rows with IDVIS = '1' for the table given to the constructor.
		/// </summary>
		public System.Landix.Ldx_DbDataTable DTCAMPOS;
		public ENN_AcaoDireito Acao;
		string _nomeTabela = "";
		
		public MD_CadGenerico(ENN_AcaoDireito acao, string nomeTabela)  : base(Conexao.Connection) {
		
			_nomeTabela = nomeTabela;
			Acao = acao;
			CarregaCamposCadastro();
		}
		
		/// <summary>
		/// Doubles single quotes so a value stays inside a quoted SQL literal, e.g. D'Ávila becomes
		/// D''Ávila. Null is returned as null, and concatenating it adds nothing.
		/// </summary>
		internal static string EscapaSql(string valor){
			return valor == null ? null : valor.Replace("'", "''");
		}
		
		private void CarregaCamposCadastro(){
			// Disposes any earlier table before it is replaced.
			if ( DTCAMPOS != null )
				DTCAMPOS.Dispose();
			var sql = " SELECT CHCAMP, DSCAMP, IDVIS, IDEDII, IDEDIA, IDOBRI " +
					  " FROM TMVSCTCADCAMPOS " +
					  " WHERE CHTAB = '"+EscapaSql(_nomeTabela)+"' AND IDVIS = '1' ";
			
			DTCAMPOS = Conexao.Connection.SelectTable(sql);
		}
		
		public string NomeCampoAtual(){
			return DTCAMPOS.FieldByName("CHCAMP").AsString;
		}
		
		public string DescricaoCampoAtual(){
			return DTCAMPOS.FieldByName("DSCAMP").AsString;
		}
		
		public bool ObrigaCampoAtual(){
			return DTCAMPOS.FieldByName("IDOBRI").AsString == "1" && Acao != ENN_AcaoDireito.VISUALIZAR;
		}
		
		/// <summary>
		/// Initial edit flag applies only to INCLUIR and the later edit flag only to EDITAR; any
		/// other action gives false.
		/// </summary>
		public bool EditaCampoAtual(){
			return ( DTCAMPOS.FieldByName("IDEDII").AsString == "1" && Acao == ENN_AcaoDireito.INCLUIR) || 
				   ( DTCAMPOS.FieldByName("IDEDIA").AsString == "1" && Acao == ENN_AcaoDireito.EDITAR);
		}

		/// <summary>
		/// Because the load query keeps only IDVIS = '1', this is true for every loaded row.
		/// </summary>
		public bool VisibilidadeCampoAtual(){
			return DTCAMPOS.FieldByName("IDVIS").AsString == "1";
		}
		
		/// <summary>
		/// On a match the filter stays on, so later reads see that field until LimpaFiltroCampo.
		/// With no match the filter is cleared and false is returned.
		/// </summary>
		public bool FiltraCampoAtual(string nomeCampo){
			DTCAMPOS.Filter(" CHCAMP = '"+EscapaSql(nomeCampo)+"' ");
			bool ret = DTCAMPOS.RecordCount > 0 ;
			if (!ret) DTCAMPOS.Filter("");
			return ret;
		}
		
		public void LimpaFiltroCampo(){
			DTCAMPOS .Filter("");
		}
		
		public void Dispose(){
			if ( DTCAMPOS != null )
				DTCAMPOS.Dispose();
		}
		
		public static bool VerificaCampoCadastroReceita(string tabela, string campo){
			var sql = "SELECT * FROM TMVSCTCADCAMPOS WHERE CHTAB = '"+EscapaSql(tabela)+"' AND CHCAMP = '"+EscapaSql(campo)+"' AND IDEDII = '1' ";
			return Conexao.Connection.Select(sql);
		}
	}
}
