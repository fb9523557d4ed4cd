/*
 * Represents one message row in table TMVSMSG, together with in-memory lists of recipient users,
 * clients, modules and attached files. Building an instance from a code loads the header through
 * ModelBase, then the child rows, then extracts attachments from the first envelope file on disk
 * whose name starts with the padded code. Incluir works the other way: it writes the header and
 * every list inside one transaction under a newly generated code, then can write one envelope file
 * per recipient. Envelope_InsereBancoDados turns an incoming envelope into a new saved message and
 * moves the envelope into the message directory. Static helpers list unsent messages, purge
 * expired ones, query clients and compute a storage quota.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Persistencia;
using System.Text;
using System.IO;
using System;
using Modelo;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Every property setter below looks up its mapping field by the backing field's name and sets
    /// IncField on it. Assigning a backing field directly, as the loading and HTML code do, leaves
    /// that flag untouched.
    /// </summary>
    public class MDN_Mensagem : ModelBase
    {
        /// <summary>
        /// Name of the envelope object that carries the message text. CriaArquivoCorpoMensagem
        /// writes it, Envelope_InsereBancoDados reads it, and both envelope readers skip it when
        /// they collect attachments.
        /// </summary>
        private const string NomeArquivoCorpoMensagem = "$2$corpo.txt";
        /// <summary>
        /// Slot keys. Envelope_CriarEnvelopes writes TO, FROM, TYPE and CLIT.
        /// Envelope_InsereBancoDados compares trimmed, upper-cased slot keys against TO, FROM, MODL
        /// and CLIT, and ignores any other key.
        /// </summary>
        public const string NomeSlotDestinatario = "TO";
        public const string NomeSlotRemetente = "FROM";
        public const string NomeSlotCliente = "CLIT";
        public const string NomeSlotModulo = "MODL";
        public const string NomeSlotType = "TYPE";

        /// <summary>
        /// Maps each TMVSMSG column to the private field of the same role. The attribute strings
        /// must match the field names exactly, because the setters find their mapping entries
        /// through Fields.Find by that string.
        /// </summary>
        public MDN_Mensagem()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSMSG");

            MappingTable.AddField("CDMSG", "_codigo", true, true);
            MappingTable.AddField("CDUSU", "_cod_usuario", false, true);
            MappingTable.AddField("DSASST", "_assunto", false, false);
            MappingTable.AddField("DTMSG", "_dat_cri_msg", false, false);
            MappingTable.AddField("DSMSG", "_descricao", false, false);
            MappingTable.AddField("DTVIGE", "_dat_vigencia", false, false);
            MappingTable.AddField("IDENV", "_idf_enviada", false, false);
        }

        /// <summary>
        /// The order matters. Codigo must be set before Load so the header row can be found.
        /// Banco_CarregaInformacoes then uses _codigo to filter the child tables, and the envelope
        /// step uses the same code to locate files on disk.
        /// </summary>
        public MDN_Mensagem(string codigo)
            : this()
        {
            Codigo = codigo;
            Load();
            Banco_CarregaInformacoes();
            Envelope_CarregaArquivosMensagem();
        }

        #region Propriedades

        public string Codigo
        { 
            get 
            { 
                return _codigo; 
            }
            set 
            {
                _codigo = value;
                // Find returns null when no field has this attribute name, so renaming _codigo
                // without changing its AddField call would throw here.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _codigo;






        /// <summary>
        /// The getter builds the user from _cod_usuario on first access and caches it. The setter
        /// stores both the object and its code, so the value must not be null.
        /// </summary>
        public MDN_Usuario Usuario
        { 
            get 
            {
                // After a load only _cod_usuario is filled. The first read of Usuario creates the
                // user object, and GeraResumoMensagem relies on that before it reads _usuario
                // directly.
                if (_usuario == null)
                {
                    _usuario = new MDN_Usuario(_cod_usuario);
                }
                return _usuario; 
            }
            set
            {
                _usuario = value;
                _cod_usuario = _usuario.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_usuario").IncField = true;
            }
        }

        private string _cod_usuario;
        private MDN_Usuario _usuario;




        public string Assunto
        {
            get { return _assunto; }
            set
            {
                _assunto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_assunto").IncField = true;
            }
        }

        private string _assunto;







        public DateTime DatCriMsg
        {
            get { return _dat_cri_msg; }
            set
            {
                _dat_cri_msg = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_cri_msg").IncField = true;
            }
        }

        private DateTime _dat_cri_msg;





        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        private string _descricao;





        public DateTime DatVigencia
        {
            get { return _dat_vigencia; }
            set
            {
                _dat_vigencia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_vigencia").IncField = true;
            }
        }

        private DateTime _dat_vigencia;
        





        /// <summary>
        /// IDENV is a one-character column. True is stored as "1" and false as "0", and any other
        /// content, including the initial empty string, reads as false.
        /// </summary>
        public bool IdfEnviada
        { 
            get 
            {
                return _idf_enviada == "1";
            }
            set
            {
                _idf_enviada = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idf_enviada").IncField = true;
            }
        }

        private string _idf_enviada = "";





        /// <summary>
        /// These setters replace the list reference outright. Any outside code holding the old list
        /// no longer sees changes made through this message.
        /// </summary>
        public List<MDN_MensagemCliente> ListaClientes
        {
            get { return _listaClientes; }
            set { _listaClientes = value; }
        }

        private List<MDN_MensagemCliente> _listaClientes = new List<MDN_MensagemCliente>();





        public List<MDN_MensagemUsuario> ListaUsuarios
        {
            get { return _listaUsuarios; }
            set { _listaUsuarios = value; }
        }

        private List<MDN_MensagemUsuario> _listaUsuarios = new List<MDN_MensagemUsuario>();





        public List<MDN_MensagemFile> ListaArquivos
        {
            get { return _listaArquivos; }
            set { _listaArquivos = value; }
        }

        private List<MDN_MensagemFile> _listaArquivos = new List<MDN_MensagemFile>();





        public List<MDN_MensagemModulo> ListaModulos
        {
            get { return _listaModulos; }
            set { _listaModulos = value; }
        }

        private List<MDN_MensagemModulo> _listaModulos = new List<MDN_MensagemModulo>();





        /// <summary>
        /// True as soon as ListaArquivos holds at least one entry, whether it came from
        /// AdicionaArquivo or from envelope extraction.
        /// </summary>
        public bool PossuiAnexo
        {
            get { return _listaArquivos.Count > 0; }
        }

        private string NomeArquivoMensagemSemUsuario
        {
            get
            {
                return MDN_Mensagem.FormataNomeMensagemCodigo(this._codigo);
            }
        }

        #endregion

        #region Metodos Estaticos

        /// <summary>
        /// PadLeft only pads and never truncates. For example, "42" becomes "000000042", while a
        /// code already nine or more characters long is returned unchanged.
        /// </summary>
        private static string FormataNomeMensagemCodigo(string codigoMensagem)
        {
            return codigoMensagem.PadLeft(9, '0');
        }

        private static string FormataNomeMensagemUsuario(string codigoUsuario)
        {
            return codigoUsuario.PadLeft(7, '0');
        }

        /// <summary>
        /// Builds an envelope file name from the message code and a user code. For example, message
        /// "42" and user "15" give "000000042" + "0000015" + ".LME" = "0000000420000015.LME".
        /// </summary>
        private static string FormataNomeMensagem(string codigoMensagem, string codigoUsuario)
        {
            return MDN_Mensagem.FormataNomeMensagemCodigo(codigoMensagem) + MDN_Mensagem.FormataNomeMensagemUsuario(codigoUsuario) + ".LME";
        }

        /// <summary>
        /// Describes TMVSMSG column by column, and OpenUpgradeTable creates or upgrades it. The out
        /// parameter is assigned inside the constructor call, so callers get the table name even
        /// when the method returns false.
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tb_def = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSMSG");

            tb_def.AddField(new Ldx_Field("CDMSG", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tb_def.AddField(new Ldx_Field("CDUSU", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
            tb_def.AddField(new Ldx_Field("DSASST", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            tb_def.AddField(new Ldx_Field("DTMSG", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tb_def.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 2048, 0, false, "", false, false));
            tb_def.AddField(new Ldx_Field("DTVIGE", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tb_def.AddField(new Ldx_Field("IDENV", Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));

            // The definition is disposed on both paths. The index step runs only after the table
            // has been opened successfully.
            if (!tb_def.OpenUpgradeTable())
            {
                tb_def.Dispose();
                return false;
            }
            tb_def.Dispose();

            // The index on (CDMSG, DTVIGE) is created only when ExistIndex reports it missing, so
            // calling CriaTabela repeatedly does not fail on an existing index.
            string SQLIndex = "CREATE INDEX TMVSMSG_X1 ON TMVSMSG (CDMSG,DTVIGE)";

            if (!Persistencia.Conexao.Connection.ExistIndex("TMVSMSG_X1"))
            {
                Persistencia.Conexao.Connection.Execute(SQLIndex);
            }

            return true;
        }

        #endregion

        #region Metodos De Controle Da Mensagem

        /// <summary>
        /// The four Limpa methods only empty the in-memory lists. No database rows or files are
        /// touched.
        /// </summary>
        public void LimpaListaClientes()
        {
            this._listaClientes.Clear();
        }

        public void LimpaListaUsuarios()
        {
            this._listaUsuarios.Clear();
        }

        public void LimpaListaArquivos()
        {
            this._listaArquivos.Clear();
        }

        public void LimpaListaModulos()
        {
            this._listaModulos.Clear();
        }

        /// <summary>
        /// The ampersand must be replaced first. Otherwise the "&amp;" inside entities produced by
        /// the later replacements would be escaped again. For example, "a&lt;b" becomes
        /// "a&amp;lt;b", not "a&amp;amp;lt;b". Null becomes an empty string.
        /// </summary>
        private static string EscapaHtml(string texto)
        {
            if (texto == null) return "";
            return texto.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>
        /// Encodes with code page 1252 and appends no line break, so successive calls write their
        /// text back to back. On a write error it closes the stream itself and returns false, so
        /// callers just return.
        /// </summary>
        private bool EscreveNoArquivo(FileStream arquivoAberto, string texto)
        {
            Encoding encoding = Encoding.GetEncoding(1252); 
            byte[] gravaStr = encoding.GetBytes(texto);
            try
            {
                arquivoAberto.Write(gravaStr, 0, gravaStr.Length);
            }
            catch
            {
                arquivoAberto.Close();
                return false;
            }

            return true;
        }

        private string[] ObtemListaTodosEnvelopes()
        {
            return ObtemListaTodosEnvelopes(this.Codigo);
        }

        /// <summary>
        /// Deletes only the files that both match the code prefix and pass EhEnvelope. It stops at
        /// the first delete that fails, leaving the remaining files in place. With no matching
        /// files it returns true.
        /// </summary>
        public bool RemoveEnvelopes()
        {
            string[] arq = this.ObtemListaTodosEnvelopes();

            if (arq.Length > 0)
            {
                foreach (string arquivo in arq)
                {
                    if (MDN_Envelope_Base.EhEnvelope(arquivo))
                    {
                        if(!Ldx_File.Deleta(arquivo))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Duplicates are detected by module code only. A second module with the same code is
        /// refused with false and no message, which also removes duplicate rows during
        /// Banco_CarregaModulos.
        /// </summary>
        public bool AdicionaModulo(MDN_Modulo modulo)
        {
            foreach (MDN_MensagemModulo mm in _listaModulos)
            {
                if (mm.Modulo.Codigo == modulo.Codigo)
                {
                    return false;
                }
            }

            _listaModulos.Add(new MDN_MensagemModulo(this, modulo));

            return true;
        }

        private bool AdicionaArquivo(string caminhoCompleto, ref string mensagemErro)
        {
            return AdicionaArquivo(caminhoCompleto, false, ref mensagemErro);
        }

        /// <summary>
        /// The file must exist. Duplicates are checked by file name alone, so two files with the
        /// same name in different folders cannot both be attached. When asked to copy, the
        /// attachment points at the copy in DirMidia_MsgTemp, which overwrites any file of that
        /// name already there.
        /// </summary>
        public bool AdicionaArquivo(string caminhoCompleto, bool copiaParaDiretorioTemporario, ref string mensagemErro)
        {
            FileInfo arquivo = new FileInfo(caminhoCompleto);

            if (!arquivo.Exists)
            {
                mensagemErro = "O arquivo " + caminhoCompleto + " não foi encontrado.";
                return false;
            }

            foreach (MDN_MensagemFile mf in this.ListaArquivos)
            {
                if (mf.Arquivo.Nome == arquivo.Name)
                {
                    mensagemErro = "Esse arquivo já está anexado a essa mensagem.";
                    return false;
                }
            }

            if (copiaParaDiretorioTemporario)
            {
                try
                {
                    // CopyTo returns a FileInfo for the destination, so the MDN_File created below
                    // refers to the temporary copy, not the source path.
                    arquivo = arquivo.CopyTo(MDN_Diretorios.DirMidia_MsgTemp + arquivo.Name, true);
                }
                catch
                {
                    mensagemErro = "Não foi possível copiar o arquivo para o diretório temporário";
                    return false;
                }
            }

            this.ListaArquivos.Add(new MDN_MensagemFile(this, new MDN_File(arquivo)));

            return true;
        }

        /// <summary>
        /// Refuses a client code that is already in the list and explains why in mensagemErro.
        /// Otherwise it appends a new link to this message.
        /// </summary>
        public bool AdicionarCliente(string codigoCliente, ref string mensagemErro)
        {
            foreach (MDN_MensagemCliente mc in _listaClientes)
            {
                if (mc.Cliente.Codigo == codigoCliente)
                {
                    mensagemErro = "O cliente " + codigoCliente + " já está anexado nessa mensagem.";
                    return false;
                }
            }

            this.ListaClientes.Add(new MDN_MensagemCliente(this, codigoCliente));

            return true;
        }

        /// <summary>
        /// Matches by file name only, the same key AdicionaArquivo uses. It returns true even when
        /// no attachment has that name.
        /// </summary>
        public bool RemoverArquivo(string caminhoCompleto, ref string mensagemErro)
        {
            FileInfo arquivo = new FileInfo(caminhoCompleto);

            string nomeArquivo = arquivo.Name;

            foreach (MDN_MensagemFile mf in this.ListaArquivos)
            {
                if (mf.Arquivo.Nome == nomeArquivo)
                {
                    if (!this.ListaArquivos.Remove(mf))
                    {
                        mensagemErro = "Não foi possível remover o arquivo.";
                        return false;
                    }
                    // Leaving the loop right after Remove matters: continuing a foreach over a
                    // List that was just modified would throw on the next iteration.
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// The recipient is identified by user code. A code already present is refused with an
        /// explanation, and otherwise a new user object is built from the code.
        /// </summary>
        public bool AdicionaUsuarioDestinatario(string codigoUsuario, ref string mensagemErro)
        {
            foreach (MDN_MensagemUsuario mu in this.ListaUsuarios)
            {
                if (mu.Usuario.Codigo == codigoUsuario)
                {
                    mensagemErro = "Esse usuário já está adicionado nessa mensagem.";
                    return false;
                }
            }

            this.ListaUsuarios.Add(new MDN_MensagemUsuario(this, new MDN_Usuario(codigoUsuario)));
            return true;
        }

        /// <summary>
        /// Returns the first path in the order Directory.GetFiles yields, or an empty string when
        /// none match. Unlike RemoveEnvelopes, it does not check EhEnvelope.
        /// </summary>
        private String LocalizaEnvelopeQualquer()
        {
            string[] arrayEnvelope = this.ObtemListaTodosEnvelopes();

            string nomeArquivo = "";

            if (arrayEnvelope.Length > 0)
            {
                nomeArquivo = arrayEnvelope[0];
            }

            return nomeArquivo;
        }

        /// <summary>
        /// Both separators, "; " and "\n ", are two characters long, so cutting the last two
        /// characters removes exactly the trailing separator. For example, names A and B give "A;
        /// B; ", which becomes "A; B".
        /// </summary>
        public string ListaUsuariosDestinatarios(bool comquebra)
        {
            String sRet = "";
            foreach (MDN_MensagemUsuario mu in this._listaUsuarios)
            {
                sRet += mu.Usuario.Nome;
                if (!comquebra)
                {
                    sRet += "; ";
                }
                else
                {
                    sRet += "\n ";
                }
            }
            if (sRet.Length > 0)
            {
                return sRet.Substring(0, sRet.Length - 2);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// With no clients it returns a fixed phrase instead of an empty string. Otherwise it joins
        /// company names (RazaoSocial) the same way as ListaUsuariosDestinatarios.
        /// </summary>
        public string ListaClientesSobre(bool comquebra)
        {
            String sRet = "";

            if (this._listaClientes.Count <= 0)
            {
                return "Especifica para Usuário(s)";
            }

            foreach (MDN_MensagemCliente mu in this._listaClientes)
            {
                sRet += mu.Cliente.RazaoSocial;
                if (!comquebra)
                {
                    sRet += "; ";
                }
                else
                {
                    sRet += "\n ";
                }
            }
            if (sRet.Length > 0)
            {
                return sRet.Substring(0, sRet.Length - 2);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Joins module descriptions with the same two-character separator trimming. An empty list
        /// gives an empty string.
        /// </summary>
        public string ListaModulosSobre(bool comquebra)
        {
            String sRet = "";
            foreach (MDN_MensagemModulo mm in this._listaModulos)
            {
                sRet += mm.Modulo.Descricao;
                if (!comquebra)
                {
                    sRet += "; ";
                }
                else
                {
                    sRet += "\n ";
                }
            }
            if (sRet.Length > 0)
            {
                return sRet.Substring(0, sRet.Length - 2);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the first link whose user code equals the given user's code, or null when that
        /// user is not a recipient.
        /// </summary>
        private MDN_MensagemUsuario AchaUsuarioMensagem(MDN_Usuario usuario)
        {
            MDN_MensagemUsuario mensagemUsuarioRetorno = null;

            foreach (MDN_MensagemUsuario mu in _listaUsuarios)
            {
                if (mu.Usuario.Codigo == usuario.Codigo)
                {
                    mensagemUsuarioRetorno = mu;
                    break;
                }
            }

            return mensagemUsuarioRetorno;
        }

        /// <summary>
        /// Returns false when the user is not a recipient. Otherwise it always refreshes the
        /// last-read time, and sets the first-read time only if it is not after 1970-01-01, a value
        /// treated here as never read. The result reflects whether Update reported at least one
        /// affected row.
        /// </summary>
        public bool AtualizaUltimaVisualizacao(MDN_Usuario usuarioParaAtualizar)
        {
            MDN_MensagemUsuario mensagemUsuario = this.AchaUsuarioMensagem(usuarioParaAtualizar);

            if (mensagemUsuario == null)
            {
                return false;
            }

            mensagemUsuario.DatUltLeitura = DateTime.Now;

            DateTime dtPrimeiraLeitura = mensagemUsuario.DatPrLeitura;

            if (mensagemUsuario.DatPrLeitura <= new DateTime(1970, 01, 01))
            {
                mensagemUsuario.DatPrLeitura = DateTime.Now;
            }

            return mensagemUsuario.Update() > 0;
        }

        /// <summary>
        /// A user who is not a recipient counts as not having read the message.
        /// </summary>
        public bool FoiLida(MDN_Usuario usuario)
        {
            MDN_MensagemUsuario mensagemUsuario = this.AchaUsuarioMensagem(usuario);

            if (mensagemUsuario == null)
            {
                return false;
            }

            return mensagemUsuario.Lida;
        }

        #endregion

        #region Metodos de Banco

        /// <summary>
        /// The Banco_Exclui methods delete each child record through its own Delete but leave the
        /// in-memory lists populated.
        /// </summary>
        private void Banco_ExcluiAnexos()
        {
            foreach (MDN_MensagemFile mf in _listaArquivos)
            {
                mf.Delete();
            }
        }

        private void Banco_ExcluiModulos()
        {
            foreach (MDN_MensagemModulo mm in _listaModulos)
            {
                mm.Delete();
            }
        }

        private void Banco_ExcluiClientes()
        {
            foreach (MDN_MensagemCliente mm in _listaClientes)
            {
                mm.Delete();
            }
        }

        private void Banco_ExcluiUsuariosDestinatarios()
        {
            foreach (MDN_MensagemUsuario mu in _listaUsuarios)
            {
                mu.Delete();
            }
        }

        /// <summary>
        /// Works from the lists loaded by the code constructor. A message built with the
        /// parameterless constructor has empty lists, so only its envelopes and header row would be
        /// removed. Child rows are deleted before the header row.
        /// </summary>
        public void ExcluirMensagem()
        {
            Banco_ExcluiAnexos();
            Banco_ExcluiClientes();
            Banco_ExcluiModulos();
            Banco_ExcluiUsuariosDestinatarios();
            RemoveEnvelopes();
            Delete();
        }

        /// <summary>
        /// Rebuilds index.htm in DirMidia_Html and returns its path through htmlfile even when it
        /// fails. Any failed write returns false immediately, with the stream already closed by
        /// EscreveNoArquivo. The summary has sections for recipients or sender, subject matter,
        /// subject, description and attachments.
        /// </summary>
        public bool GeraResumoMensagem(ref string htmlfile)
        {
            htmlfile = MDN_Diretorios.DirMidia_Html + "index.htm";

            if (Ldx_File.Existe(htmlfile))
            {
                if (!Ldx_File.Deleta(htmlfile))
                {
                    return false;
                }
            }

            FileStream fileHtml;

            try
            {
                fileHtml = new FileStream(htmlfile, FileMode.Create);
            }
            catch
            {
                return false;
            }

            if (!EscreveNoArquivo(fileHtml, "<HTML>")) return false;
            if (!EscreveNoArquivo(fileHtml, "  <HEAD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "      <TITLE>Resumo de Mensagem.</TITLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "      <meta http-equiv='Content-Type' content='text/html; charset=iso-8859-1' />")) return false;
            if (!EscreveNoArquivo(fileHtml, "  </HEAD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "  <BODY>")) return false;
            if (!EscreveNoArquivo(fileHtml, "      <TABLE BORDER='0' CELLSPACING='0' WIDTH='100%'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0b3a48'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='CENTER'><FONT SIZE='2' COLOR='#FFFFFF'><B>Resumo de Mensagem</B></FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <BR>")) return false;

            // Decides which first section is shown. When the global user is the sender, the
            // recipients are listed under "Para"; otherwise the sender is shown under "De".
            bool eMeu = this.Usuario.Codigo == MDN_GlobalVars.Usuario.Codigo;

            if (!EscreveNoArquivo(fileHtml, "      <TABLE BORDER='0' CELLSPACING='0' WIDTH='100%'>")) return false;
            if (eMeu)
            {
                if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
                if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>Para</B></FONT></TD>")) return false;
                if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;

                foreach (MDN_MensagemUsuario mu in this._listaUsuarios)
                {
                    if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#303030'>" + mu.Usuario.Nome + "</FONT></TD>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
                }
            }
            else
            {
                if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
                if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>De</B></FONT></TD>")) return false;
                if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;

                if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                // Reading _usuario directly works here because the Usuario getter was called above
                // when eMeu was computed, which loaded it if it was missing.
                if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + this._usuario.Nome + "</FONT></TD>")) return false;
                if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            }
            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "      <TABLE BORDER='0' CELLSPACING='2' WIDTH='100%'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <BR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>Sobre</B></FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;

            // When there are neither clients nor modules, one fixed line replaces both
            // sub-sections. Otherwise each non-empty list gets its own heading row followed by one
            // row per item.
            if (this._listaClientes.Count <= 0 && this._listaModulos.Count <= 0)
            {
                if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>Específica para Usuário(s)</FONT></TD>")) return false;
                if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            }
            else
            {
                if (this._listaClientes.Count > 0)
                {
                    if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#03A9F4'>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#FFFFFF'><B>Cliente(s)</B></FONT></TD>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;

                    foreach (MDN_MensagemCliente mc in this._listaClientes)
                    {
                        if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                        if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + mc.Cliente.RazaoSocial + "</FONT></TD>")) return false;
                        if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
                    }
                }

                if (this._listaModulos.Count > 0)
                {
                    if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#000000'>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#FFFFFF'><B>Modulo(s)</B></FONT></TD>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;

                    foreach (MDN_MensagemModulo mm in this._listaModulos)
                    {
                        if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                        if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + mm.Modulo.Descricao + "</FONT></TD>")) return false;
                        if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
                    }
                }
            }

            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <BR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <TABLE BORDER='0' CELLSPACING='2' WIDTH='100%'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>Assunto</B></FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
            // Subject and description are the two texts that pass through EscapaHtml before being
            // inserted into the HTML.
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + EscapaHtml(this._assunto) + "</FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#D4D0C8'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <BR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <TABLE BORDER='0' CELLSPACING='2' WIDTH='100%'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>Descrição</B></FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + EscapaHtml(this._descricao) + "</FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#D4D0C8'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <BR>")) return false;
            if (!EscreveNoArquivo(fileHtml, "    <TABLE BORDER='0' CELLSPACING='2' WIDTH='100%'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#0288D1'>")) return false;
            if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#ffffff'><B>Anexo(s)</B></FONT></TD>")) return false;
            if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            // PossuiAnexo decides between a fixed "no attachments" row and one row per attachment
            // file name.
            if (!this.PossuiAnexo)
            {
                if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>Não possui Anexo(s)</FONT></TD>")) return false;
                if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
            }
            else
            {
                foreach (MDN_MensagemFile m in this._listaArquivos)
                {
                    if (!EscreveNoArquivo(fileHtml, "          <TR BGCOLOR = '#ECECED'>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "              <TD ALIGN='LEFT'><FONT SIZE='2' COLOR='#000000'>" + m.Arquivo.Nome + "</FONT></TD>")) return false;
                    if (!EscreveNoArquivo(fileHtml, "          </TR>")) return false;
                }
            }
            if (!EscreveNoArquivo(fileHtml, "    </TABLE>")) return false;
            if (!EscreveNoArquivo(fileHtml, "  <BODY>")) return false;
            if (!EscreveNoArquivo(fileHtml, "</HTML>")) return false;

            // The stream is closed here only on the success path. Every failure path has already
            // closed it inside EscreveNoArquivo.
            fileHtml.Close();
            return true;
        }

        /// <summary>
        /// Replaces the recipient list with rows from the user-link table that match condicao. The
        /// IsEmpty check is required because the do-while body runs once before Next is ever
        /// tested.
        /// </summary>
        private void Banco_CarregaUsuarios(String condicao)
        {
            this.LimpaListaUsuarios();

            Ldx_DbDataTable tbUsuarios = (new MDN_MensagemUsuario()).RetrieveALL(
                "CDMSG, CDUSU",
                condicao);

            if (!tbUsuarios.IsEmpty)
            {
                tbUsuarios.First();
                do
                {
                    string codigoMensagem = tbUsuarios.FieldByName("CDMSG").AsString;
                    string codigoUsuario = tbUsuarios.FieldByName("CDUSU").AsString;

                    // Each link is built from the two codes read from the row rather than from
                    // this instance.
                    MDN_MensagemUsuario mu = new MDN_MensagemUsuario(codigoMensagem, codigoUsuario);

                    this.ListaUsuarios.Add(mu);
                } while (tbUsuarios.Next());
            }
        }

        /// <summary>
        /// Replaces the client list. Each link is built from this message and the CDCL value of the
        /// row.
        /// </summary>
        private void Banco_CarregaClientes(String condicao)
        {
            this.LimpaListaClientes();

            Ldx_DbDataTable tbClientes = (new MDN_MensagemCliente()).RetrieveALL(
                "CDMSG, CDCL",
                condicao);

            if (!tbClientes.IsEmpty)
            {
                tbClientes.First();
                do
                {
                    string codigoMensagem = tbClientes.FieldByName("CDMSG").AsString;
                    string codigoCliente = tbClientes.FieldByName("CDCL").AsString;

                    MDN_MensagemCliente mc = new MDN_MensagemCliente(this, codigoCliente);

                    this._listaClientes.Add(mc);
                } while (tbClientes.Next());
            }
        }

        /// <summary>
        /// Rows go through AdicionaModulo, so a module code that appears in several rows ends up in
        /// the list only once.
        /// </summary>
        private void Banco_CarregaModulos(String condicao)
        {
            this.LimpaListaModulos();

            Ldx_DbDataTable tbModulos = (new MDN_MensagemModulo()).RetrieveALL(
                "CDMSG, CDMODL",
                condicao);

            if (!tbModulos.IsEmpty)
            {
                tbModulos.First();
                do
                {
                    string codigoModulo = tbModulos.FieldByName("CDMODL").AsString;

                    this.AdicionaModulo(new MDN_Modulo(codigoModulo));
                } while (tbModulos.Next());
            }
        }

        /// <summary>
        /// Does nothing for an empty code. Single quotes are doubled so the code stays inside the
        /// SQL literal; for example, O'1 becomes WHERE CDMSG = 'O''1'. The same condition feeds all
        /// three child loads.
        /// </summary>
        public void Banco_CarregaInformacoes()
        {
            if (this._codigo.Equals(""))
            {
                return;
            }

            String condicaoSelect = "WHERE CDMSG = '" + this._codigo.Replace("'", "''") + "'";

            this.Banco_CarregaUsuarios(condicaoSelect);
            this.Banco_CarregaClientes(condicaoSelect);
            this.Banco_CarregaModulos(condicaoSelect);
        }

        #endregion

        #region Metodos de Envelope

        /// <summary>
        /// Rebuilds the attachment list from the first envelope found on disk. Extraction happens
        /// only if the envelope has objects and every object name passes
        /// NomesObjetosEnvelopeValidos. The body object is skipped, and the error text from
        /// AdicionaArquivo is discarded.
        /// </summary>
        private void Envelope_CarregaArquivosMensagem()
        {
            this._listaArquivos.Clear();

            String nomeArquivo = LocalizaEnvelopeQualquer();

            if (nomeArquivo.Length > 0)
            {

                MDN_Envelope envelope = new MDN_Envelope(nomeArquivo, true);

                if (envelope.Objs.Count > 0 && NomesObjetosEnvelopeValidos(envelope))
                {
                    // Every instance extracts into the same DirMidia_MsgTemp directory and empties
                    // it first. Only the most recently loaded message's attachments remain there,
                    // and earlier instances keep paths into it.
                    Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_MsgTemp);

                    if (envelope.ExtrairObjetos(MDN_Diretorios.DirMidia_MsgTemp))
                    {
                        foreach (MDN_EnvelopeObj envelopeMensagem in envelope.Objs)
                        {
                            if (envelopeMensagem.NomeObjeto != MDN_Mensagem.NomeArquivoCorpoMensagem)
                            {
                                string mensagemErro = "";
                                this.AdicionaArquivo(MDN_Diretorios.DirMidia_MsgTemp + envelopeMensagem.NomeObjeto, ref mensagemErro);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejects the whole envelope if any object name is empty, contains a forward or back
        /// slash, or equals "." or "..". Every name appended to a directory path therefore stays a
        /// single file inside that directory. An envelope with no objects passes.
        /// </summary>
        private static bool NomesObjetosEnvelopeValidos(MDN_Envelope envelope)
        {
            foreach (MDN_EnvelopeObj obj in envelope.Objs)
            {
                string nome = obj.NomeObjeto;
                if (string.IsNullOrEmpty(nome) ||
                    nome.IndexOfAny(new char[] { '/', '\\' }) >= 0 ||
                    nome == "." || nome == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Searches DirMidia_Mensagem for the padded code followed by anything and ending in .LME.
        /// For example, code "42" gives the pattern "000000042*.LME", which covers the envelopes of
        /// every recipient user.
        /// </summary>
        public static string[] ObtemListaTodosEnvelopes(string codigoMensagem)
        {
            return Directory.GetFiles(MDN_Diretorios.DirMidia_Mensagem, FormataNomeMensagemCodigo(codigoMensagem) + "*.LME");
        }

        /// <summary>
        /// Builds a new message from an incoming envelope and saves it without creating outgoing
        /// envelopes. It validates object names before extracting anything. It then reads the body,
        /// adds attachments and applies the slots, and after a successful insert copies the
        /// envelope into the message directory and deletes the original.
        /// </summary>
        public static bool Envelope_InsereBancoDados(MDN_Envelope envelope)
        {
            MDN_Mensagem mensagem = new MDN_Mensagem();

            string msge;

            // The subject is decoded from Base64 as UTF-8 only when TesteBase64 accepts it;
            // otherwise it is used as is.
            if (MDN_GlobalVars.TesteBase64(envelope.Assunto))
            {
                byte[] bytes = Convert.FromBase64String(envelope.Assunto);
                string novoAssunto = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                mensagem.Assunto = novoAssunto;
            }
            else
            {
                mensagem.Assunto = envelope.Assunto;
            }

            mensagem.DatCriMsg = envelope.Criacao;
            mensagem.DatVigencia = envelope.Vencimento;

            //Le o corpo da mensagem;
            if (!NomesObjetosEnvelopeValidos(envelope))
            {
                return false;
            }
            envelope.ExtrairObjetos(MDN_Diretorios.DirMidia_Temp);
            if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Temp + NomeArquivoCorpoMensagem))
            {
                // The body object is read in full, decoded with code page 1252 to match the
                // encoding used when writing it, and then deleted so it is not picked up as an
                // attachment.
                FileStream arquivo = new FileStream(MDN_Diretorios.DirMidia_Temp + NomeArquivoCorpoMensagem, FileMode.Open);

                byte[] buffer = new byte[arquivo.Length];
                arquivo.Read(buffer, 0, buffer.Length);

                Encoding encoding = Encoding.GetEncoding(1252);

                mensagem.Descricao = encoding.GetString(buffer, 0, buffer.Length);

                arquivo.Close();
                Ldx_File.Deleta(MDN_Diretorios.DirMidia_Temp + NomeArquivoCorpoMensagem);
            }

            //Le os anexos da mensagem;
            msge = "";
            foreach (MDN_EnvelopeObj objMensagem in envelope.Objs)
            {
                if (objMensagem.NomeObjeto != NomeArquivoCorpoMensagem)
                {
                    // Attachments stay in DirMidia_Temp without being copied. The msge text is
                    // overwritten by each call and is never checked.
                    mensagem.AdicionaArquivo(MDN_Diretorios.DirMidia_Temp + objMensagem.NomeObjeto, ref msge);
                }
            }

            foreach (MDN_EnvelopeSlot_Base slot in envelope.Slots)
            {
                // Keys are trimmed and upper-cased before the switch, so " to " matches TO. Values
                // are only trimmed.
                string chaveSlot = slot.Chave.Trim().ToUpper();
                string valorSlot = slot.Valor.Trim();

                switch (chaveSlot)
                {
                    case MDN_Mensagem.NomeSlotDestinatario:
                        mensagem.AdicionaUsuarioDestinatario(valorSlot, ref msge);
                        break;

                    case MDN_Mensagem.NomeSlotRemetente:
                        // Assigning through Usuario also sets _cod_usuario and its IncField, which
                        // is how the sender reaches CDUSU on insert.
                        mensagem.Usuario = new MDN_Usuario(valorSlot);
                        break;

                    case MDN_Mensagem.NomeSlotModulo:
                        mensagem.AdicionaModulo(new MDN_Modulo(valorSlot));
                        break;

                    case MDN_Mensagem.NomeSlotCliente:
                        mensagem.AdicionarCliente(valorSlot, ref msge);
                        break;
                }
            }

            // Incluir(false) commits the rows without writing outgoing envelopes. If the copy or
            // the delete fails afterwards, the method returns false even though the message is
            // already committed.
            if (mensagem.Incluir(false))
            {
                string origem = envelope.NomeArquivo;
                // The stored envelope name pairs the new message code with the current global
                // user's code, not with the sender taken from the slots.
                string destino = MDN_Diretorios.DirMidia_Mensagem + MDN_Mensagem.FormataNomeMensagem(mensagem.Codigo, MDN_GlobalVars.Usuario.Codigo);
                
                if (Ldx_File.Copia(origem, destino, true))
                {
                    // The final result is the outcome of deleting the source envelope, which
                    // happens only after the copy has succeeded.
                    return Ldx_File.Deleta(envelope.NomeArquivo);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Collects the envelope files of the current global user's messages whose IDENV is '0'.
        /// The user code has its single quotes doubled for the SQL literal.
        /// </summary>
        public static List<string> EnvelopesHaEnviar()
        {
            List<string> enveloperesMensagens = new List<string>();

            string sql = " SELECT CDMSG " +
                         " FROM TMVSMSG " +
                         " WHERE CDUSU = '" + MDN_GlobalVars.Usuario.Codigo.Replace("'", "''") + "' AND " +
                         "       IDENV = '0'";

            Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                do 
                {
                    // The code is padded here and again inside ObtemListaTodosEnvelopes. Padding a
                    // nine-character string leaves it unchanged, so the pattern is the same.
                    string[] arquivos = ObtemListaTodosEnvelopes(FormataNomeMensagemCodigo(reader.FieldByName("CDMSG").AsString));

                    foreach (string arquivo in arquivos)
                    {
                        if (MDN_Envelope_Base.EhEnvelope(arquivo))
                        {
                            enveloperesMensagens.Add(arquivo);
                        }
                    }
                } while (reader.Next());
            }

            reader.Close();
            reader.Dispose();

            return enveloperesMensagens;
        }

        /// <summary>
        /// All codes are gathered and the reader is closed first. Only then is each message built,
        /// and each constructor runs its own Load, child queries and envelope extraction.
        /// </summary>
        public static List<MDN_Mensagem> MensagensHaEnviar()
        {
            List<string> codigos = new List<string>();
            List<MDN_Mensagem> listaMensagens = new List<MDN_Mensagem>();

            string sql = " SELECT CDMSG " +
                         " FROM TMVSMSG " +
                         " WHERE CDUSU = '" + MDN_GlobalVars.Usuario.Codigo.Replace("'", "''") + "' AND " +
                         "       IDENV = '0'"; 

            Ldx_DbDataReader reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                do
                {
                    codigos.Add(reader.FieldByName("CDMSG").AsString);
                } while (reader.Next());
            }

            reader.Close();
            reader.Dispose();

            if (codigos.Count > 0)
            {
                foreach (string codigo in codigos)
                {
                    listaMensagens.Add(new MDN_Mensagem(codigo));
                }
            }

            return listaMensagens;
        }

        /// <summary>
        /// Selects rows whose DTVIGE is below the Unix timestamp of today's date at midnight. A
        /// message valid until yesterday or earlier is deleted, while one valid until today is
        /// kept. Each message is fully loaded before ExcluirMensagem so its child rows and
        /// envelopes are found. The method always returns true.
        /// </summary>
        public static bool RemoveMensagensExpiradas()
        {
            string sql = " SELECT     CDMSG " +
                         " FROM TMVSMSG " +
                         " WHERE DTVIGE < " + MDN_GlobalVars.ConvertDateTimeToUnixTimestamp(System.DateTime.Today);

            Ldx_DbDataTable rs = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!rs.IsEmpty)
            {
                do
                {
                    string codigo = rs.FieldByName("CDMSG").AsString;

                    MDN_Mensagem mensagem = new MDN_Mensagem(codigo);
                    mensagem.ExcluirMensagem();
                } while (rs.Next());
            }

            rs.Dispose();

            return true;
        }

        public static Ldx_DbDataTable SelecionaClientes()
        {
            return SelecionaClientes(null);
        }

        /// <summary>
        /// Builds an unquoted, comma-separated IN list. For example, ["10","20"] becomes "10, 20"
        /// and adds " AND CDCL IN(10, 20) ". A null or empty array adds no code filter.
        /// </summary>
        public static Ldx_DbDataTable SelecionaClientes(string[] CodigosClientes)
        {
            #region Cria lista para o IN
            string listaClientes = "";
            if (CodigosClientes != null)
                if (CodigosClientes.Length > 0)
                {
                    foreach (string cliente in CodigosClientes)
                    {
                        listaClientes += cliente + ", ";
                    }

                    listaClientes = listaClientes.Substring(0, listaClientes.Length - 2);
                }
            #endregion

            // Excludes clients whose IDIAE is 'E' or 'I'. The IDCPER filter is added only when
            // that column exists in the connected database.
            string selectListaClientes = "SELECT TMVOCLI.CDCL, TMVOCLI.DSRAZ FROM TMVOCLI WHERE (TMVOCLI.IDIAE <> 'E' AND TMVOCLI.IDIAE <> 'I') ";

            if (Persistencia.Conexao.Connection.ExisteField("TMVOCLI", "IDCPER"))
            {
                selectListaClientes += " AND TMVOCLI.IDCPER = '0' ";
            }

            selectListaClientes = selectListaClientes +
                (listaClientes.Length > 0 ? " AND CDCL IN(" + listaClientes + ") " : "") +
                "ORDER BY TMVOCLI.DSRAZ";

            return Persistencia.Conexao.Connection.SelectTable(selectListaClientes, "TMVOCLI");
        }

        /// <summary>
        /// Usage is the total size reported for the files in the message directory.
        /// </summary>
        public static long ObtemCotaEmUsoParaMidia()
        {
            return MDN_Diretorios.ObtemTamanhoArquivosDiretorio(MDN_Diretorios.DirMidia_Mensagem);
        }

        /// <summary>
        /// CotaMidia is multiplied by 1024 twice to get bytes; for example, 50 gives 52,428,800.
        /// When the system is not loaded, a fixed 1024 * 30 = 30,720 bytes is used.
        /// </summary>
        public static long ObtemCotaTotalUsuario()
        {
            long totalEmBytes;

            if (MDN_GlobalVars.SistemaCarregado())
            {
                totalEmBytes = long.Parse(MDN_GlobalVars.ParametrosGlobais.CotaMidia.ToString()) * 1024L * 1024L;
            }
            else
            {
                totalEmBytes = 1024 * 30;
            }

            return totalEmBytes;
        }

        /// <summary>
        /// Can be negative when the message directory already holds more than the total quota.
        /// </summary>
        public static long ObtemCotaDisponivel()
        {
            return ObtemCotaTotalUsuario() - ObtemCotaEmUsoParaMidia();
        }

        /// <summary>
        /// Lists every file in the audio/video media directory, without a name filter, as a
        /// candidate attachment.
        /// </summary>
        public static List<MDN_File> ObtemListaArquivosAnexaveis()
        {
            List<MDN_File> files = new List<MDN_File>();

            //Audio / Video
            DirectoryInfo diretorioInfo = new DirectoryInfo(MDN_Diretorios.DirMidia_AudioVideo);
            FileInfo[] arquivosDiretorio = diretorioInfo.GetFiles();

            foreach (FileInfo arquivoDiretorio in arquivosDiretorio)
            {
                files.Add(new MDN_File(arquivoDiretorio));
            }

            return files;
        }

        #endregion

        #region Metodos Envelopes Cliente

        /// <summary>
        /// The envelope path is unique per message and recipient user, using the same naming as
        /// FormataNomeMensagem.
        /// </summary>
        private MDN_Envelope Envelope_InstanciaEnvelopeMensagem(string codigoUsuario)
        {
            return new MDN_Envelope(MDN_Diretorios.DirMidia_Mensagem + MDN_Mensagem.FormataNomeMensagem(this._codigo, codigoUsuario), false);
        }

        /// <summary>
        /// Creation time is the moment of the call. The sender is the global user's login in lower
        /// case, not the message's Usuario.
        /// </summary>
        private void Envelope_SetarDadosCabecalhoEnvelope(MDN_Envelope envelope)
        {
            envelope.Tipo = ENN_TipoEnvelope.MENSAGEM;
            envelope.Assunto = this._assunto;
            envelope.Criacao = DateTime.Now;
            // Expiry is the message validity date, or the creation moment when none is set.
            envelope.Vencimento = this._dat_vigencia > DateTime.MinValue ? this._dat_vigencia : DateTime.Now;
            envelope.Remetente = MDN_GlobalVars.Usuario.Login.ToLower();
        }

        /// <summary>
        /// Reads IDPERF for the recipient's profile. If the global mailbox flag is on, the global
        /// mailbox user is set, and IDPERF is not "1", the envelope is addressed to the mailbox
        /// login. Otherwise it goes to the recipient's own login in lower case.
        /// </summary>
        private void Envelope_SetarDestinatario(MDN_Envelope envelope, MDN_Usuario usuarioDestinatario)
        {
            MD_Parametros parametros = new MD_Parametros(usuarioDestinatario.Perfil.Codigo);
            Ldx_DbDataTable rs;
            string condicao = " WHERE CDPRFL = '" + usuarioDestinatario.Perfil.Codigo.Replace("'", "''") + "' ";
            rs = parametros.RetrieveALL("IDPERF", condicao);
            // The value is read from the current row of the returned table without checking
            // IsEmpty first.
            string idPermite = rs.FieldByName("IDPERF").AsString;

            if (MDN_GlobalVars.ParametrosGlobais.IdfCaixaPostal &&
                !MDN_GlobalVars.ParametrosGlobais.Usuario.IsEmpty &&
                idPermite != "1")
            {
                envelope.Para = MDN_GlobalVars.ParametrosGlobais.Usuario.Login;
            }
            else
            {
                envelope.Para = usuarioDestinatario.Login.ToLower();
            }
        }

        private void Envelope_AdicionaClientesEnvelope(MDN_Envelope envelope)
        {
            foreach (MDN_MensagemCliente mc in this._listaClientes)
            {
                envelope.AdicionarSlot(NomeSlotCliente, mc.Cliente.Codigo);
            }
        }

        /// <summary>
        /// An existing file is deleted first because FileMode.CreateNew fails when the file already
        /// exists. The description is written in code page 1252, so _descricao must not be null. A
        /// failed write closes the file and returns false.
        /// </summary>
        private bool CriaArquivoCorpoMensagem(String caminhoCompleto)
        {
            string nomeArquivoCorpoMensagem = caminhoCompleto;

            if (Ldx_File.Existe(nomeArquivoCorpoMensagem))
            {
                if (!Ldx_File.Deleta(nomeArquivoCorpoMensagem))
                {
                    return false;
                }
            }

            FileStream arquivoCorpo;
            try
            {
                arquivoCorpo = new FileStream(nomeArquivoCorpoMensagem, FileMode.CreateNew);
            }
            catch
            {
                return false;
            }

            Encoding encoding = Encoding.GetEncoding(1252);

            byte[] conteudoCorpo = encoding.GetBytes(this._descricao);
            try
            {
                arquivoCorpo.Write(conteudoCorpo, 0, conteudoCorpo.Length);
            }
            catch
            {
                arquivoCorpo.Close();
                return false;
            }

            arquivoCorpo.Close();
            return true;
        }

        /// <summary>
        /// Each attachment is added by its full path together with its file type's description.
        /// </summary>
        private void Envelope_AdicionarAnexosEnvelope(MDN_Envelope envelope)
        {
            foreach (MDN_MensagemFile mf in this._listaArquivos)
            {
                envelope.AdicionarObjeto(mf.Arquivo.CaminhoCompleto, mf.Arquivo.TipoArquivo.Descricao);
            }
        }

        /// <summary>
        /// Old envelopes for this code are removed first. If that removal fails, nothing is written
        /// and the method still returns true. The body file is written once and shared by every
        /// recipient's envelope.
        /// </summary>
        private bool Envelope_CriarEnvelopes()
        {
            if (this.RemoveEnvelopes())
            {
                string arquivoCorpoMensagem = MDN_Diretorios.DirMidia_Temp + MDN_Mensagem.NomeArquivoCorpoMensagem;
                if (!this.CriaArquivoCorpoMensagem(arquivoCorpoMensagem))
                {
                    return false;
                }

                //Para todos os usuarios na lista de usuarios
                foreach (MDN_MensagemUsuario mu in _listaUsuarios)
                {
                    MDN_Envelope envelopeMsg = this.Envelope_InstanciaEnvelopeMensagem(mu.Usuario.Codigo);

                    this.Envelope_SetarDadosCabecalhoEnvelope(envelopeMsg);

                    envelopeMsg.AdicionarSlot("PROCESSAR", "MENSAGEM");

                    this.Envelope_SetarDestinatario(envelopeMsg, mu.Usuario);

                    //Identificacao
                    envelopeMsg.AdicionarSlot(MDN_Mensagem.NomeSlotType, 1.ToString());

                    //Destinatario e remetente
                    envelopeMsg.AdicionarSlot(MDN_Mensagem.NomeSlotDestinatario, mu.Usuario.Codigo);
                    // _usuario is read directly, so the sender must have been assigned or loaded
                    // through Usuario before envelopes are created.
                    envelopeMsg.AdicionarSlot(MDN_Mensagem.NomeSlotRemetente, _usuario.Codigo);

                    //Para todos os clientes na lista de clientes
                    this.Envelope_AdicionaClientesEnvelope(envelopeMsg);

                    //Corpo da mensagem
                    envelopeMsg.AdicionarObjeto(arquivoCorpoMensagem, "txt/plain");

                    //Anexos
                    this.Envelope_AdicionarAnexosEnvelope(envelopeMsg);

                    String erroEnvelope = "";
                    if (!envelopeMsg.SalvarArquivo(ref erroEnvelope))
                    {
                        return false;
                    }
                }

                // DirMidia_Temp is emptied only after every envelope has been saved, because the
                // body file there is added to each envelope.
                Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Temp);
            }

            return true;
        }

        #endregion

        #region Vai e Vem com Banco

        /// <summary>
        /// Opens a transaction, takes a new code from the INC_TMVSMSG generator, then writes the
        /// header, users, clients, files and modules in that order. The first failure rolls
        /// everything back, and Codigo keeps the generated value. Envelopes are written only after
        /// the commit, so a false result from that step leaves the rows committed.
        /// </summary>
        public bool Incluir(bool deveCriarEnvelope)
        {
            MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir(bool deveCriarEnvelope)", Ldx_Log.EN_NiveisLog.CHAMADA_BANCO);
            MDN_GlobalVars.GravaStatusBancoLog();

            Persistencia.Conexao.Connection.StartInicaTransaction();
            MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Iniciou transacao", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            MDN_Generator geradorCodigoMensagem = new MDN_Generator(ENN_Generator.INC_TMVSMSG.ToString());
            // The code is assigned through the property, which sets the CDMSG IncField before the
            // header is inserted.
            Codigo = geradorCodigoMensagem.NextVal().ToString();

            if (!this.Banco_GravaCabecalho())
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            if (!this.Banco_GravaUsuarios())
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            if (!this.Banco_GravaClientes())
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            if (!this.Banco_GravaArquivos())
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            if (!this.Banco_GravaModulos())
            {
                Persistencia.Conexao.Connection.Rollback();
                MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Rollback", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            Persistencia.Conexao.Connection.Commit();
            MDN_GlobalVars.EscreveLogGeral("MDN_Mensagem.Incluir Commit", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            if (!deveCriarEnvelope)
            {
                return true;
            }

            return this.Envelope_CriarEnvelopes();
        }

        /// <summary>
        /// Success means Insert reported at least one affected row.
        /// </summary>
        private bool Banco_GravaCabecalho()
        {
            return Insert() > 0;
        }

        /// <summary>
        /// The four Banco_Grava methods stop at the first child whose Incluir fails, so Incluir can
        /// roll back the rest. An empty list succeeds.
        /// </summary>
        private bool Banco_GravaUsuarios()
        {
            foreach (MDN_MensagemUsuario mu in this._listaUsuarios)
            {
                if (!mu.Incluir())
                {
                    return false;
                }
            }

            return true;
        }

        private bool Banco_GravaClientes()
        {
            foreach (MDN_MensagemCliente mu in this._listaClientes)
            {
                if (!mu.Incluir())
                {
                    return false;
                }
            }

            return true;
        }

        private bool Banco_GravaArquivos()
        {
            foreach (MDN_MensagemFile mu in this._listaArquivos)
            {
                if (!mu.Incluir())
                {
                    return false;
                }
            }

            return true;
        }

        private bool Banco_GravaModulos()
        {
            foreach (MDN_MensagemModulo mu in this._listaModulos)
            {
                if (!mu.Incluir())
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
        
    }
}
