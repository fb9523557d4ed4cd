/*
 * Maps the single summary row of table TMVSDESCARGA, holding counts of orders, new, changed and
 * deleted clients, non-sale reasons and surveys for a team, and writes and exports it. The
 * constructor builds the column-to-field mapping that every property setter relies on, since each
 * setter looks up its field by attribute name and sets IncField on it. Gravar runs inside a
 * transaction, opening one only when none is active. It removes returns, works out the last return
 * date, deletes every row and inserts this instance, so a successful call leaves only the inserted
 * row. CriaTabela creates or upgrades the schema and index, and both Descarregar overloads attach
 * the table to an export package.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Clase model para a tabela TMVSDESCARGA
    /// </summary>
    internal class MDN_Descarga : ModelBase
    {
        #region CAMPOS DA TABELA

        private string _codigo;
        private string _cod_equipe;
        private MD_Equipe _equipe;
        private string _sessao_lmms;
        private DateTime _dat_processamento;
        private int _qtd_pedidos;
        private string _num_versao;
        private DateTime _dat_ult_retorno;
        private int _qtd_cli_novo;
        private int _qtd_cli_alt;
        private int _qtd_cli_exc;
        private int _qtd_ped_cli_novo;
        private int _qtd_mot_nao_venda;
        private string _acao;
        private int _qtd_pesquisas;

        /// <summary>
        /// CAMPO DA BASE CDINC - Código Incremental
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set 
            {
                _codigo = value;
                // Find returns null for an attribute that was never registered, so the string here
                // must match the one given to AddField in the constructor or this setter throws.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE CDEQP - CODIGO DA EQUIPE
        /// </summary>
        public MD_Equipe Equipe
        {
            // Lazy load: the first read builds an MD_Equipe from _cod_equipe, which is still null
            // if no team was set or loaded, and later reads reuse the cached object.
            get { 
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_cod_equipe);
                }
                return _equipe; 
            }
            set 
            {
                _equipe = value;
                // Copying the code keeps the mapped CDEQP field in step with the object; assigning
                // null throws here before the field is flagged.
                _cod_equipe = _equipe.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_equipe").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE DSLMMS - SESSÃO DO LANDIX MOBILE
        /// </summary>
        public string SessaoLMMS
        {
            get { return _sessao_lmms; }
            set 
            {
                _sessao_lmms = value;
                MappingTable.Fields.Find(p => p.Atributo == "_sessao_lmms").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE DTDSG - DATA DO PROCESSAMENTO
        /// </summary>
        public DateTime DatProcessamento
        {
            get { return _dat_processamento; }
            set 
            {
                _dat_processamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_processamento").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTPED - QUANTIDADE DE PEDIDOS GERADOS
        /// </summary>
        public int QtdPedidos
        {
            get { return _qtd_pedidos; }
            set 
            {
                _qtd_pedidos = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_pedidos").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE NUVERS - VERSÃO DO SISTEMA
        /// </summary>
        public string NumVersao
        {
            get { return _num_versao; }
            set 
            {
                _num_versao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_num_versao").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE DTULRT - DATA DO ÚLTIMO RETORNO
        /// </summary>
        public DateTime DatUltRetorno
        {
            get { return _dat_ult_retorno; }
            set 
            {
                _dat_ult_retorno = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_ult_retorno").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTCLNV - QUANTIDADE DE CLIENTES NOVOS
        /// </summary>
        public int QtdCliNovo
        {
            get { return _qtd_cli_novo; }
            set 
            { 
                _qtd_cli_novo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_cli_novo").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTCLAL - QUANTIDADE DE CLIENTES ALTERADOS
        /// </summary>
        public int QtdCliAlt
        {
            get { return _qtd_cli_alt; }
            set 
            {
                _qtd_cli_alt = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_cli_alt").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTCLEX - QUANTIDADE DE CLIENTES EXCLUIDOS
        /// </summary>
        public int QtdCliExc
        {
            get { return _qtd_cli_exc; }
            set
            {
                _qtd_cli_exc = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_cli_exc").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTPECN - QUANTIDADE DE PEDIDOS PARA CLIENTES NOVOS
        /// </summary>
        public int QtdPedCliNovo
        {
            get { return _qtd_ped_cli_novo; }
            set 
            {
                _qtd_ped_cli_novo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_ped_cli_novo").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE QTMNV - QUANTIDADE DE MOTIVOS NAO VENDA
        /// </summary>
        public int QtdMotNaoVenda
        {
            get { return _qtd_mot_nao_venda; }
            set 
            {
                _qtd_mot_nao_venda = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_mot_nao_venda").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE DSACAO - CODIGO DA AÇÃO
        /// </summary>
        public string Acao
        {
            get { return _acao; }
            set
            {
                _acao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_acao").IncField = true;
            }
        }

        /// <summary>
        /// CAMPO DA BASE QTPESQ - QUANTIDADE DE PESQUISAS
        /// </summary>
        public int QtdPesquisas
        {
            get { return _qtd_pesquisas; }
            set
            {
                _qtd_pesquisas = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtd_pesquisas").IncField = true;
            }
        }

        #endregion

        /// <summary>
        /// Start Construtor
        /// </summary>
        public MDN_Descarga()
            : base(Persistencia.Conexao.Connection)
        {
            // The attribute names passed here are the same strings the setters search for, so
            // renaming one on either side breaks the matching setter.
            this.MappingTable = new MappingTable("TMVSDESCARGA");
            this.MappingTable.AddField("CDINC", "_codigo", true, true);
            this.MappingTable.AddField("CDEQP", "_cod_equipe", false, true);
            this.MappingTable.AddField("DSLMMS", "_sessao_lmms", false, false);
            this.MappingTable.AddField("DTDSG", "_dat_processamento", false, false);
            this.MappingTable.AddField("QTPED", "_qtd_pedidos", false, false);
            this.MappingTable.AddField("NUVERS", "_num_versao", false, false);
            this.MappingTable.AddField("DTULRT", "_dat_ult_retorno", false, false);
            this.MappingTable.AddField("QTCLNV", "_qtd_cli_novo", false, false);
            this.MappingTable.AddField("QTCLAL", "_qtd_cli_alt", false, false);
            this.MappingTable.AddField("QTCLEX", "_qtd_cli_exc", false, false);
            this.MappingTable.AddField("QTPECN", "_qtd_ped_cli_novo", false, false);
            this.MappingTable.AddField("QTMNV", "_qtd_mot_nao_venda", false, false);
            this.MappingTable.AddField("DSACAO", "_acao", false, false);
            this.MappingTable.AddField("QTPESQ", "_qtd_pesquisas", false, false);
            // The load runs as soon as the mapping is complete, before any Codigo has been
            // assigned.
            LoadSemChave();
        }
        /// <summary>
        /// OVERLOAD COM O CODIGO INCREMENTAL
        /// </summary>
        /// <param name="codigo">CODIGO INCREMENTAL</param>
        public MDN_Descarga(string codigo)
            : this()
        {
            // Codigo is set before Load, so the value is already in place and flagged when Load
            // runs.
            this.Codigo = codigo;
            this.Load();
        }

        /// <summary>
        /// Metodo responsavel por atualizar ou criar a tabela na versão do sistema
        /// </summary>
        /// <returns>Se a tabela foi criada ou atualizada</returns>
        public static bool CriaTabela(out string nome_tabela)
        {
            // The out parameter is assigned inside the constructor call, so the caller receives
            // the table name even when the method later returns false.
            Ldx_EngineTable dbetabela = new Ldx_EngineTable(Persistencia.Conexao.Connection,nome_tabela ="TMVSDESCARGA");
            {
                dbetabela.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "", true, false));
                dbetabela.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
                dbetabela.AddField(new Ldx_Field("DSLMMS", Ldx_Enum.DataTypes.String, 16, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("DTDSG", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("QTPED", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("NUVERS", Ldx_Enum.DataTypes.String, 8, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("DTULRT", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("QTCLNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
                dbetabela.AddField(new Ldx_Field("QTCLAL", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
                dbetabela.AddField(new Ldx_Field("QTCLEX", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
                dbetabela.AddField(new Ldx_Field("QTPECN", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
                dbetabela.AddField(new Ldx_Field("QTMNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
                dbetabela.AddField(new Ldx_Field("DSACAO", Ldx_Enum.DataTypes.String, 2, 0, false, "", false, false));
                dbetabela.AddField(new Ldx_Field("QTPESQ", Ldx_Enum.DataTypes.Integer, 10, 0,false,"", false,false));
            }

            // On a failed upgrade the engine is disposed and the method returns before the index
            // step, so the index is never attempted on a table that could not be opened.
            if (!dbetabela.OpenUpgradeTable())
            {
                dbetabela.Dispose();
                return false;
            }
            dbetabela.Dispose();

            // The index is created only when absent, so running this on a database that is already
            // up to date does not try to create it a second time.
            string sql = "CREATE INDEX TMVSDESCARGACDEQP ON TMVSDESCARGA (CDEQP)";
            if (!Persistencia.Conexao.Connection.ExistIndex("TMVSDESCARGACDEQP"))
            {
                Persistencia.Conexao.Connection.Execute(sql);
            }

            return true;
        }

        #region FUNCÕES

        /// <summary>
        /// GET PARA SABER A ÚLTIMA DATA DE RETORNO
        /// </summary>
        /// <returns></returns>
        private DateTime GetDataUltRetorno()
        {
            // Starts from today, which is also the result when neither query finds any rows.
            DateTime dtret = DateTime.Now.Date;
            // COUNT(1) is read alongside MAX so an empty table, where MAX has no value, can be
            // told apart and skipped; DTPROC goes through DateTimeUnixToDateTime before MAX is
            // taken.
            string sql = " SELECT " +
                      "     MAX(" + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTPROC") + ") AS DTPROC," +
                      "     COUNT(1) AS LINHAS " +
                      " FROM " +
                      "     TMVSCBPEDRETORNOFIX ";
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if(!dr.IsEmpty && dr.FieldByName("LINHAS").AsInteger > 0)
            {
                dtret = dr.FieldByName("DTPROC").AsDateTime;
            }
            else
            {
                // The first reader is closed before the variable is reused, and the method falls
                // back to the DTULRT already stored in TMVSDESCARGA itself.
                dr.Close();
                dr.Dispose();
                sql = " SELECT " +
                       "     MAX(" + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTULRT") + ") AS DTULRT," +
                       "     COUNT(1) AS LINHAS " +
                       " FROM " +
                       "     TMVSDESCARGA ";

                dr = Persistencia.Conexao.Connection.SelectReader(sql);
                if (!dr.IsEmpty && dr.FieldByName("LINHAS").AsInteger > 0)
                {
                    dtret = dr.FieldByName("DTULRT").AsDateTime;
                }
            }
            // Shared cleanup for whichever reader is open at this point, the first one or its
            // replacement.
            dr.Close();
            dr.Dispose();

            // Clamp: the result is never before today. A stored maximum three days ago becomes
            // today, while a stored date of tomorrow is kept as it is.
            if (dtret < DateTime.Now.Date)
            {
                dtret = DateTime.Now.Date;
            }

            return dtret;
        }
        #endregion

        /// <summary>
        /// Criar arquivo zfx para descarga baseado simplesmente na tabela TMVSDESCARGA
        /// </summary>
        /// <returns></returns>
        public static bool Descarregar()
        {

            // Attaches the whole table to a package built on the current connection and returns
            // the attach result.
            Ldx_PckEd pckexp = new Ldx_PckEd(Persistencia.Conexao.Connection);

            return pckexp.ExpAnexarTabela("TMVSDESCARGA");
        }

        /// <summary>
        /// Criar arquivo zfx para descarga baseado simplesmente na tabela TMVSDESCARGA
        /// </summary>
        /// <param name="descarga"></param>
        /// <returns></returns>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Attaches the table to the package the caller passes in, using the "LDXED" argument
            // shown here; a null descarga throws.
            return descarga.Export_Attach_Table("TMVSDESCARGA", "", "LDXED");
        }
       

        /// <summary>
        /// GRAVAR A DESCARGA
        /// </summary>
        /// <returns></returns>
        public bool Gravar()
        {

            MDN_GlobalVars.EscreveLogGeral("MDN_Descarga.Gravar()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            
            // When the caller already holds a transaction, fezinicia is true and this method
            // neither commits nor rolls back, leaving the outcome to that caller.
            bool fezinicia = Persistencia.Conexao.Connection.InTransaction;

            if (!fezinicia)
            {
                Persistencia.Conexao.Connection.StartInicaTransaction();
                MDN_GlobalVars.EscreveLogGeral("MDN_Descarga.Gravar Iniciou transação", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            }

            // Order matters: the date is read after returns are removed but before RemoveALL, so
            // the TMVSDESCARGA fallback inside GetDataUltRetorno still sees the previous row.
            MDN_Retorno.RemoverRetornos();
            this.DatUltRetorno = GetDataUltRetorno();
            // Clearing the table before the insert is what keeps it to a single row.
            if (RemoveALL())
            {
                // An empty or null code defaults to "1". It is written straight to the field, so
                // the Codigo setter's IncField flag is not set on this path.
                if (this._codigo == null || this._codigo == "")
                    this._codigo = "1";

                // Only a positive Insert result counts as success; zero or a negative value falls
                // through to the rollback.
                if (this.Insert() > 0)
                {
                    if (!fezinicia)
                    {
                        Persistencia.Conexao.Connection.Commit();
                        MDN_GlobalVars.EscreveLogGeral("MDN_Descarga.Gravar Commit", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    }
                    return true;
                }
            }

            // Reached when RemoveALL or Insert fails, and also rolls back only a transaction this
            // method opened.
            if (!fezinicia)
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Descarga.Gravar Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            }
            

            return false;
        }

        /// <summary>
        /// REMOVER TODOS OS REGISTROS DA TABELA DE DESCARGA
        /// </summary>
        public static bool RemoveALL()
        {

            // Any non-negative Execute result counts as success, so deleting from an already empty
            // table (0 rows) still returns true.
            return Persistencia.Conexao.Connection.Execute("DELETE FROM TMVSDESCARGA") >= 0;

        }

        /// <summary>
        /// Verifica se existe tabela TMVSQTDPEDEQP gerada no donwloadfilter
        /// </summary>
        public static bool ExisteTabelaQuantidadePedidoEquipeTreinamento()
        {

            // Checks only whether the table exists, not whether it contains rows.
            return Persistencia.Conexao.Connection.ExistTable("TMVSQTDPEDEQP");

        }


        /// <summary>
        /// Verifica se o arquivo de descarga ja foi gerado
        /// </summary>
        public static bool ExisteArquivoDescargaGerado()
        {
            // Looks for a fixed file name in the export directory, so any earlier file with that
            // name counts as already generated.
            return Ldx_File.Existe(System.IO.Path.Combine(MDN_Diretorios.DirExportacao, "87654321.zfx"));
        }        
    }
}
