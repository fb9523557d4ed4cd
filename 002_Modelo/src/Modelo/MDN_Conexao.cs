/*
 * Reads and saves the LMMS server connection the device uses. The constructor maps the fields onto
 * TMVSLMMC and, unless told not to, loads one connection from SelecionaConexoes. In that query the
 * values kept on the device in TMVSLMMC override the TMVSCONEXAO ones, column by column. Property
 * setters mark their field so that Gravar, which tries Update and falls back to Insert, writes it.
 * CriaTabelasConexao creates or upgrades both tables and seeds one connection when TMVSCONEXAO is
 * empty.
 */
using System;
using System.Data.Common;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Conexão com o servidor LMMS. TMVSCONEXAO lista as conexões (código, descrição e endereço
    /// vindo da carga); TMVSLMMC guarda o que foi informado no aparelho (endereço, porta, chave,
    /// usuário, senha e a conexão padrão), que prevalece sobre TMVSCONEXAO.
    /// </summary>
    public class MDN_Conexao : ModelBase
    {
        /// <summary>
        /// Each field starts empty, and _padrao starts as "0", and keeps that value when no
        /// connection row is loaded; ConfiguradaSemRede then reports false.
        /// </summary>
        private string _codigo = "";
        private string _servidor = "";
        private string _porta = "";
        private string _secret = "";
        private string _usuario = "";
        private string _senha = "";
        private string _padrao = "0";

        public string Codigo
        {
            get { return _codigo; }
        }

        public string Servidor
        {
            get { return _servidor; }
            set
            {
                _servidor = value;
                // The attribute text must match the name given to AddField in the constructor, or
                // Find has no field to mark; the same holds for every setter below.
                MappingTable.Fields.Find(p => p.Atributo == "_servidor").IncField = true;
            }
        }

        public string Porta
        {
            get { return _porta; }
            set
            {
                _porta = value;
                MappingTable.Fields.Find(p => p.Atributo == "_porta").IncField = true;
            }
        }

        public string Secret
        {
            get { return _secret; }
            set
            {
                _secret = value;
                MappingTable.Fields.Find(p => p.Atributo == "_secret").IncField = true;
            }
        }

        public string UsuarioLMMC
        {
            get { return _usuario; }
            set
            {
                _usuario = value;
                MappingTable.Fields.Find(p => p.Atributo == "_usuario").IncField = true;
            }
        }

        public string SenhaLMMC
        {
            get { return _senha; }
            set
            {
                _senha = value;
                MappingTable.Fields.Find(p => p.Atributo == "_senha").IncField = true;
            }
        }

        /// <summary>
        /// Carrega a conexão padrão (a marcada em TMVSLMMC, ou a primeira da lista).
        /// </summary>
        public MDN_Conexao()
            : this(null, true)
        { }

        /// <summary>
        /// Loads the connection with this code; when no row has it, the fields stay empty.
        /// </summary>
        public MDN_Conexao(string codigo)
            : this(codigo, true)
        { }

        /// <summary>
        /// Com carregar falso a conexão fica vazia, para ser preenchida pela tela (ex.: código
        /// "-1", conexão avulsa da manutenção).
        /// </summary>
        public MDN_Conexao(string codigo, bool carregar)
            : base(Persistencia.Conexao.Connection)
        {
            // The class writes only to TMVSLMMC, while loading reads the TMVSCONEXAO join, so the
            // loaded column names (SERVIDOR, LOGIN, SENHA) differ from the mapped ones (SERVER,
            // USER, PASS).
            MappingTable = new MappingTable("TMVSLMMC");
            MappingTable.AddField("CDCNX", "_codigo", true, true);
            MappingTable.AddField("SERVER", "_servidor", false, false);
            MappingTable.AddField("PORTA", "_porta", false, false);
            MappingTable.AddField("SECRET", "_secret", false, false);
            MappingTable.AddField("USER", "_usuario", false, false);
            MappingTable.AddField("PASS", "_senha", false, false);
            MappingTable.AddField("IDPADRAO", "_padrao", false, false);

            // A null code is stored as "", but CarregaConexao is told to look for the default only
            // when the code passed in was null; an empty string still searches for code "".
            _codigo = codigo ?? "";

            if (carregar)
                CarregaConexao(codigo == null);
        }

        /// <summary>
        /// With buscaPadrao it looks for IDPADRAO "1"; otherwise it looks for the row whose CDCNX
        /// equals _codigo.
        /// </summary>
        private void CarregaConexao(bool buscaPadrao)
        {
            Ldx_DbDataTable conexoes = SelecionaConexoes();

            // An empty list loads nothing and leaves the fields and IsEmpty as they were.
            if (conexoes.First())
            {
                // Sem código pedido vale a conexão marcada como padrão; sem marca, a primeira.
                int posicao = buscaPadrao ? 0 : -1;
                do
                {
                    // Example: rows with codes 1, 2 and 3 where only 2 has IDPADRAO "1" stop the
                    // loop at row 2. With no row marked, posicao keeps its start value 0, which is
                    // the first row in CDCNX order. A code search with no match keeps -1 and loads
                    // nothing.
                    if (buscaPadrao ? conexoes.FieldByName("IDPADRAO").AsString == "1" : conexoes.FieldByName("CDCNX").AsString == _codigo)
                    {
                        posicao = conexoes.Position;
                        break;
                    }
                } while (conexoes.Next());

                if (posicao >= 0)
                {
                    // The cursor is set again because a default search that found no mark has
                    // already run to the end of the list.
                    conexoes.Position = posicao;
                    // _codigo is read back from the row, so a default search fills in the real
                    // code of the chosen connection.
                    _codigo = conexoes.FieldByName("CDCNX").AsString;
                    _servidor = conexoes.FieldByName("SERVIDOR").AsString;
                    _porta = conexoes.FieldByName("PORTA").AsString;
                    _secret = conexoes.FieldByName("SECRET").AsString;
                    _usuario = conexoes.FieldByName("LOGIN").AsString;
                    _senha = conexoes.FieldByName("SENHA").AsString;
                    _padrao = conexoes.FieldByName("IDPADRAO").AsString;
                    // Only a found row clears IsEmpty.
                    IsEmpty = false;
                }
            }

            conexoes.Dispose();
        }

        public Ldx_DbDataTable SelecionaConexoes()
        {
            // IFNULL(NULLIF(device, ''), carga) takes the device value unless it is null or empty.
            // Example: TMVSLMMC.PORTA '' with TMVSCONEXAO.PORTA '8080' yields '8080'. Login,
            // password and IDPADRAO come only from TMVSLMMC, so a connection without a device row
            // has none of them.
            string sql =
                " SELECT" +
                "      CONEX.CDCNX AS CDCNX," +
                "      CONEX.DSCNX AS DSCNX," +
                "      IFNULL(NULLIF(LMMS.SERVER, ''), CONEX.SERVER) AS SERVIDOR," +
                "      IFNULL(NULLIF(LMMS.PORTA, ''),  CONEX.PORTA)  AS PORTA," +
                "      IFNULL(NULLIF(LMMS.SECRET, ''), CONEX.SECRET) AS SECRET," +
                "      LMMS.USER  AS LOGIN," +
                "      LMMS.PASS  AS SENHA," +
                "      LMMS.IDPADRAO AS IDPADRAO" +
                " FROM" +
                "      TMVSCONEXAO CONEX" +
                "          LEFT JOIN TMVSLMMC LMMS ON (CONEX.CDCNX = LMMS.CDCNX) " +
                " ORDER BY CONEX.CDCNX";

            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVSCONEXAO");
        }

        /// <summary>
        /// Configurada quando endereço, porta, chave, usuário e senha estão preenchidos; a rede
        /// não é testada.
        /// </summary>
        public bool ConfiguradaSemRede()
        {
            // Null or blank-only values count as missing. Example: a port of "  " makes the result
            // false even with every other field filled.
            return (_servidor ?? "").Trim() != "" && (_porta ?? "").Trim() != "" && (_secret ?? "").Trim() != "" &&
                   (_usuario ?? "").Trim() != "" && (_senha ?? "").Trim() != "";
        }

        /// <summary>
        /// Grava em TMVSLMMC os campos alterados; sem registro da conexão, inclui.
        /// </summary>
        public bool Gravar()
        {
            // An Update that touches no row means TMVSLMMC has nothing for this code yet, so the
            // same marked fields are inserted instead.
            if (Update() > 0)
                return true;

            return Insert() > 0;
        }

        public bool AtualizarUser(string usuario, string senha)
        {
            // The setters mark both fields, so Gravar includes them.
            UsuarioLMMC = usuario;
            SenhaLMMC = senha;

            return Gravar();
        }

        public bool AtualizaCodigoConexaoPardao(string codigo)
        {
            // Every row is cleared first, so that after Gravar only this code carries IDPADRAO
            // "1". Because this runs before the save, a failing Gravar leaves no connection marked
            // as default.
            Persistencia.Conexao.Connection.Execute("UPDATE TMVSLMMC SET IDPADRAO = '0'");

            _codigo = codigo;
            _padrao = "1";
            // _padrao has no public setter, so it is marked here by hand.
            MappingTable.Fields.Find(p => p.Atributo == "_padrao").IncField = true;

            return Gravar();
        }

        public bool AtualizaDownLoadFatia(string idfDownloadFatia)
        {
            DbCommand cmd = Persistencia.Conexao.Connection.Connection.CreateCommand();
            cmd.CommandText = "UPDATE TMVSPARAMGL SET IDDWFT = @IDDWFT";
            cmd.Transaction = Persistencia.Conexao.Connection.Transaction;

            DbParameter para = cmd.CreateParameter();
            para.ParameterName = "@IDDWFT";
            para.Value = idfDownloadFatia;
            cmd.Parameters.Add(para);

            return cmd.ExecuteNonQuery() >= 0;
        }

        /// <summary>
        /// Depois da carga: recria as tabelas de conexão que a carga não trouxe.
        /// </summary>
        public static bool AtualizaConexaoCargaLMMC(bool idfSistemaCarregado = false)
        {
            string nomeTabela;

            // The table name that comes out of CriaTabelasConexao is dropped here; only success or
            // failure is returned.
            return CriaTabelasConexao(out nomeTabela);
        }

        public static bool CriaTabelasConexao(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            // nome_tabela is assigned inside the call, so when the method returns false it names
            // the table that failed: TMVSCONEXAO here, TMVSLMMC at the second table.
            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSCONEXAO");
            tabela.AddField(new Ldx_Field("CDCNX", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("DSCNX", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("SERVER", Ldx_Enum.DataTypes.String, 100, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("PORTA", Ldx_Enum.DataTypes.String, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("SECRET", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));

            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            // Once the table exists, the insert below adds code '1' only when TMVSCONEXAO has no
            // rows, so running this again adds nothing. Its server, port and secret are left to
            // the column defaults until the carga or TMVSLMMC supply them.
            tabela.Dispose();

            // Sem conexão cadastrada, uma conexão padrão para o aparelho buscar a primeira carga.
            Persistencia.Conexao.Connection.Execute("INSERT INTO TMVSCONEXAO (CDCNX, DSCNX) SELECT '1', 'LMMS' WHERE NOT EXISTS (SELECT 1 FROM TMVSCONEXAO)");

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSLMMC");
            tabela.AddField(new Ldx_Field("CDCNX", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("SERVER", Ldx_Enum.DataTypes.String, 100, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("PORTA", Ldx_Enum.DataTypes.String, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("SECRET", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("USER", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("PASS", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            // IDPADRAO is declared with "0" where the other columns have "", so a newly inserted
            // device row is not the default connection until AtualizaCodigoConexaoPardao marks it.
            tabela.AddField(new Ldx_Field("IDPADRAO", Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));

            if (tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return true;
            }
            else
            {
                tabela.Dispose();
                return false;
            }
        }
    }
}
