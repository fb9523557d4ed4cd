/*
 * Maps a prospect client record onto table TMVOPROSPEC and keeps an inclusion/change/exclusion
 * status in column IDIAE. The constructor links each column to a private field by name. Every
 * property setter writes its field and then sets IncField on the matching mapping entry. The team,
 * neighbourhood and city properties build their related models on demand from the stored codes.
 * Insert, Update and Delete change the status before they write. The static methods check for rows
 * in a pending status, attach them to an export package, and then clear or reset those rows.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
	public class MD_ClienteProspeccao : ModelBase
	{
		/// <summary>
		/// Stays "-1" until the code constructor assigns it or Insert replaces it with a generated
		/// "INC" code; the code getter has no setter.
		/// </summary>
		private string _codigo = "-1";
		private string _codigoEquipe = "-1";
		private string _codigoMotivo = "0"; 
		private string _nome = "";
		private string _cep = "";
		private string _endereco = "";
		private string _codigoBairro = "-1"; 
		private string _descricaoBairro = "";
		private string _codigoCidade = "-1"; 
		private string _descricaoCidade = "";
		private string _uf = "";
		private string _telefone = "";
		private string _celular = "";
		private string _prospectado = "";

		private MD_Equipe _equipe;

		private MD_Bairro _bairro;

		private MD_Cidade _cidade;

		private string _idIae;

		/// <summary>
		/// Setters and constructors look up mapping entries by these exact field-name strings. A
		/// field renamed here must also be renamed in the predicate of its setter.
		/// </summary>
		public MD_ClienteProspeccao() : base( Conexao.Connection )
		{
			MappingTable = new MappingTable( "TMVOPROSPEC" );
			MappingTable.AddField( "CDCLPR", "_codigo", true, true );
			MappingTable.AddField( "CDEQP", "_codigoEquipe", false, true );
			MappingTable.AddField( "CDMOT", "_codigoMotivo", false, true );
			MappingTable.AddField( "DSNOME", "_nome" );
			MappingTable.AddField( "DSCEP", "_cep" );
			MappingTable.AddField( "DSEND", "_endereco" );
			MappingTable.AddField( "CDBAI", "_codigoBairro" );
			MappingTable.AddField( "DSBAI", "_descricaoBairro" );
			MappingTable.AddField( "CDCID", "_codigoCidade" );
			MappingTable.AddField( "DSCID", "_descricaoCidade" );
			MappingTable.AddField( "DSUF", "_uf" );
			MappingTable.AddField( "NUTEL", "_telefone" );
			MappingTable.AddField( "NUCEL", "_celular" );
			MappingTable.AddField( "DSPRO", "_prospectado" );
			MappingTable.AddField( "IDIAE", "_idIae" );
		}


		/// <summary>
		/// Assigns _codigo directly, without setting IncField, and only then calls Load, so the
		/// code is in place before Load runs.
		/// </summary>
		public MD_ClienteProspeccao( string codigo ) : this()
		{
			_codigo = codigo;
			Load();
		}


		public string Codigo { get { return _codigo; } }
		
		public MD_Equipe Equipe { 
			get 
			{ 
				// The cached team is rebuilt whenever its Codigo no longer equals _codigoEquipe.
				// For example, a cached team "5" is replaced by new MD_Equipe("7") once the stored
				// code becomes "7".
				if( _equipe == null || _equipe.Codigo != _codigoEquipe )
				{
					_equipe = new MD_Equipe( _codigoEquipe );
				}

				return _equipe; 
			}
			set 
			{ 
				// The value must not be null, because its Codigo is read right away to keep
				// _codigoEquipe in step.
				_equipe = value; 
				_codigoEquipe = _equipe.Codigo; 
				
				// Flags the mapping entry for _codigoEquipe; every setter in this class repeats
				// this Find-and-flag step with its own field name.
				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigoEquipe"; } ).
					IncField = true;
			} 
		}
		
		public string CodigoMotivo {
			get {
				return _codigoMotivo;
			}
			set {
				_codigoMotivo=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigoMotivo"; } ).
					IncField = true;

			}
		}
		
		public string Nome {
			get {
				return _nome;
			}
			set {
				_nome=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_nome"; } ).
					IncField = true;

			}
		}
		
		public string Cep {
			get {
				return _cep;
			}
			set {
				_cep=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_cep"; } ).
					IncField = true;

			}
		}
		
		public string Endereco {
			get {
				return _endereco;
			}
			set {
				_endereco=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_endereco"; } ).
					IncField = true;

			}
		}
		
		public MD_Bairro Bairro { 
			get 
			{ 
				// Rebuilds when the neighbourhood code, its city's code or its city's UF differ
				// from the stored fields. Example: a cached neighbourhood in city "10" is rebuilt
				// as new MD_Bairro(_codigoBairro, "20", _uf) after _codigoCidade becomes "20".
				if( _bairro == null || _bairro.Codigo != _codigoBairro || _bairro.Cidade.Codigo != _codigoCidade || _bairro.Cidade.UF != _uf )
				{
					_bairro = new MD_Bairro( _codigoBairro, _codigoCidade, _uf );
				}

				return _bairro; 
			}
			set 
			{ 
				_bairro = value; 
				// Only the neighbourhood code is copied here. If the given neighbourhood's city or
				// UF differ from _codigoCidade or _uf, the next getter call replaces it with one
				// built from the stored codes.
				_codigoBairro = _bairro.Codigo; 
				
				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigoBairro"; } ).
					IncField = true;
			} 
		}
		
		public string DescricaoBairro {
			get {
				return _descricaoBairro;
			}
			set {
				_descricaoBairro=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_descricaoBairro"; } ).
					IncField = true;

			}
		}

		public MD_Cidade Cidade { 
			get 
			{ 
				// Rebuilds the cached city when either its code or its UF differ from
				// _codigoCidade and _uf.
				if( _cidade == null || _cidade.Codigo != _codigoCidade || _cidade.UF != _uf )
				{
					_cidade = new MD_Cidade( _codigoCidade, _uf );
				}

				return _cidade; 
			}
			set 
			{ 
				_cidade = value; 
				// City and state are copied together, and both fields are marked through
				// IncField here.
				_codigoCidade = _cidade.Codigo; 
				_uf = _cidade.UF;
				
				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigoCidade"; } ).
					IncField = true;

				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_uf"; } ).
					IncField = true;
			} 
		}
		
		public string DescricaoCidade {
			get {
				return _descricaoCidade;
			}
			set {
				_descricaoCidade=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_descricaoCidade"; } ).
					IncField = true;

			}
		}
		
		public string UF {
			get {
				return _uf;
			}
			set {
                _uf=value;

                // When the global parameter IdfUtilizaTabCidade is set, a city is built from the
                // current city code and the new UF, and _codigoCidade takes that city's Codigo.
                // Otherwise only _uf changes and the cached city is rebuilt later by the Cidade
                // getter.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                {
                    _cidade = new MD_Cidade(_codigoCidade, _uf);
                    _codigoCidade = _cidade.Codigo; 

                    MappingTable.
                        Fields.
                        Find( delegate( TableField p ){ return p.Atributo == "_codigoCidade"; } ).
                        IncField = true;
                }

				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_uf"; } ).
					IncField = true;

			}
		}
		
		public string Telefone {
			get {
				return _telefone;
			}
			set {
				_telefone=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_telefone"; } ).
					IncField = true;

			}
		}
		
		public string Celular {
			get {
				return _celular;
			}
			set {
				_celular=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_celular"; } ).
					IncField = true;

			}
		}
		
		public string Prospectado {
			get {
				return _prospectado;
			}
			set {
				_prospectado=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_prospectado"; } ).
					IncField = true;

			}
		}

        public ENN_StatusRegistro IdfIncluidoAlteradoExcluido
        {
            get 
            {
                // The status is kept in _idIae in the form MDN_Enumerator converts to and from
                // ENN_StatusRegistro.
                return (ENN_StatusRegistro)MDN_Enumerator.ConvertCharToEnum(typeof(ENN_StatusRegistro), _idIae);
            }
            set
            {
                _idIae = MDN_Enumerator.ConvertEnumToChar(value);


                MappingTable.
                    Fields.
                    Find(delegate(TableField p) { return p.Atributo == "_idIae"; }).
                    IncField = true;
            }
        }  


		public override int Insert()
		{
			// The new code is "INC" followed by the next value of the INC_TMVOPROSPEC generator. A
			// value of 42 gives "INC42".
			_codigo = "INC" + new MDN_Generator( EN_Generator.INC_TMVOPROSPEC.ToString() ).NextVal().ToString();
            // Set through the property, so the IDIAE entry is flagged before base.Insert writes
            // the row.
            IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.INCLUIDO;
			return base.Insert ();
		}


		public override int Update()
		{
            // Rows already INCLUIDO or CLIENTE keep that status. Any other status becomes
            // ALTERADO, so every edited row still falls within the pending filters used by
            // ExisteDescarga and Descarregar.
            if (IdfIncluidoAlteradoExcluido != ENN_StatusRegistro.INCLUIDO && IdfIncluidoAlteradoExcluido != ENN_StatusRegistro.CLIENTE )
			{
                IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.ALTERADO;
			}

			return base.Update ();
		}

		public Ldx_DbDataTable SelecionarClientesProspectados()
		{
			// Lists code and name, sorted by name, leaving out EXCLUIDO and CLIENTE rows. Under
			// SQL's NOT IN rule, a row whose IDIAE is NULL is also left out.
			string sql = "   SELECT CDCLPR, " +
				"               DSNOME           FROM TMVOPROSPEC     WHERE IDIAE NOT IN('" + MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.EXCLUIDO ) + "', '" + MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.CLIENTE ) + "')  ORDER BY DSNOME";
			return Conexao.Connection.SelectTable( sql, "TMVOPROSPEC" );
		}


		public static Ldx_DbDataTable SelecionaMotivosClienteProspecao()
		{
			// The UNION adds a row with empty code and description to the motive list. UNION also
			// drops duplicate code/description pairs, and ORDER BY DSMOT sorts the combined
			// result.
			string sql = " SELECT '' AS CDMOT, '' AS DSMOT " +
				" UNION " +
				" SELECT CDMOT, DSMOT FROM TMVOMOTPROSPEC ORDER BY DSMOT ";
			return Conexao.Connection.SelectTable( sql );
		}


		public override int Delete()
		{
            int iRetorno = 0;

            // A row still INCLUIDO is deleted outright by its code. Any other row is only marked
            // EXCLUIDO.
            if (IdfIncluidoAlteradoExcluido == ENN_StatusRegistro.INCLUIDO)
            {
                String strSql = "DELETE FROM TMVOPROSPEC" +
                    " WHERE     CDCLPR = '" + _codigo + "'";

                iRetorno = Conexao.Connection.Execute(strSql);
            }
            else
            {
                IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.EXCLUIDO;
                // Calls base.Update instead of the override, which would turn EXCLUIDO into
                // ALTERADO because EXCLUIDO is neither INCLUIDO nor CLIENTE.
                iRetorno = base.Update();
            }

            return iRetorno;
		}


		public static bool ExisteDescarga()
		{
			// Returns what Select reports for the query matching rows in any of the four pending
			// statuses: INCLUIDO, ALTERADO, CLIENTE or EXCLUIDO.
			return Conexao.Connection.Select( "SELECT 1 FROM TMVOPROSPEC WHERE IDIAE IN ('" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.INCLUIDO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.ALTERADO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.CLIENTE ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.EXCLUIDO ) + "') " );
		}


		public static bool Descarregar()
		{
			Ldx_PckEd packageModelo = new Ldx_PckEd( Conexao.Connection );

			// Attaches to an Ldx_PckEd package the TMVOPROSPEC rows that fall under the same
			// four-status filter as ExisteDescarga.
			return packageModelo.ExpAnexarTabela( "TMVOPROSPEC", "WHERE IDIAE IN ('" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.INCLUIDO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.ALTERADO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.CLIENTE ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.EXCLUIDO ) + "') " );
		}


		public static bool Descarregar( ref MDN_LdxZFX descarga )
		{
			string filtroSql = "WHERE IDIAE IN ('" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.INCLUIDO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.ALTERADO ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.CLIENTE ) + "', '" +
				MDN_Enumerator.ConvertEnumToChar( ENN_StatusRegistro.EXCLUIDO ) + "') ";

			// Same four-status filter, attached through the caller's MDN_LdxZFX with the "LDXED"
			// argument; the ref parameter itself is never reassigned.
			return descarga.Export_Attach_Table( "TMVOPROSPEC", filtroSql, "LDXED" );
		}

        public static bool RemoveALL()
        {
            string strSQL = "";

            // Deletes rows that are INCLUIDO, EXCLUIDO or CLIENTE. ALTERADO rows are kept and
            // reset in the next step.
            strSQL = " DELETE FROM TMVOPROSPEC " +
                    " WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" +
                    MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "', '" +
                    MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.CLIENTE) + "')";

            // The reset runs only when the delete returns a count of zero or more; otherwise the
            // method returns false without touching ALTERADO rows.
            if (Conexao.Connection.Execute(strSQL) >= 0)
            {
                // ALTERADO rows get a single blank in IDIAE, which takes them out of every pending
                // filter in this class.
                strSQL = " UPDATE TMVOPROSPEC SET IDIAE = ' ' " +
                        " WHERE IDIAE = '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "' ";

                return (Conexao.Connection.Execute(strSQL) >= 0);
            }
            else
            {
                return false;
            }
        }
	}
}
