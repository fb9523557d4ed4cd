/*
 * Builds the update-return export. It saves a control row to the local discharge table inside a
 * transaction, then writes that table and the current user's team into 87654321.zfx in the export
 * directory. Gerar follows a fixed order: save the row, remove any earlier file, commit, close the
 * connection, export from the pckdb.db3 data file, check the result, and reopen the connection. It
 * returns true only when the file passes the check and the connection reopens. Every other path
 * fills msgErro and returns false, and each path after a successful close tries to reopen the
 * connection first.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    internal class MDN_RetornoAtualizacao
    {
        /// <summary>
        /// msgErro is written only on failure and left untouched on success. Each early return
        /// happens before the export file is created, except the close failure, which returns with
        /// the connection left as Close left it.
        /// </summary>
        public static bool Gerar(ref string msgErro)
        {
            #region Log.EscreveLog

            MDN_GlobalVars.EscreveLogGeral("Tentará gerar o retorno", Ldx_Log.EN_NiveisLog.DETALHADO);

            #endregion

            #region Gravar registro na tabela local de controle de descarga 'TMVSDESCARGA'

            // The transaction covers only the control row. Because Gravar is checked before the
            // deletion below, a failed save keeps the earlier export file in place.
            Conexao.Connection.StartInicaTransaction();

            // All counters are zero and the session text is empty. Only the version, team,
            // processing time and the action code "AR" carry values.
            MDN_Descarga Descarga = new MDN_Descarga();
            Descarga.NumVersao = MDN_AssemblyInformation.Version;
            Descarga.Equipe = MDN_GlobalVars.Usuario.Equipe;
            Descarga.DatProcessamento = DateTime.Now;
            Descarga.QtdPedidos = 0;
            Descarga.QtdCliNovo = 0;
            Descarga.QtdCliAlt = 0;
            Descarga.QtdCliExc = 0;
            Descarga.QtdPedCliNovo = 0;
            Descarga.QtdMotNaoVenda = 0;
            Descarga.SessaoLMMS = "";
            Descarga.QtdPesquisas = 0;
            Descarga.Acao = "AR";

            #region Log.EscreveLog

            MDN_GlobalVars.EscreveLogGeral("Tentará gravar o arquivo de descarga", Ldx_Log.EN_NiveisLog.DETALHADO);

            #endregion

            // Rollback undoes the failed save while the connection stays open. The method returns
            // before any file is touched.
            if (!Descarga.Gravar())
            {
                Conexao.Connection.Rollback();
                msgErro = "Não foi possível gravar os dados de controle de descarga para atualização dos retornos!";

                #region Log.EscreveLog

                MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                #endregion

                return false;
            }

            #endregion

            #region Apaga descargas anteriores na estação, caso exista

            // Clears a file left by an earlier run, because the new export reuses this fixed name.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
            {
                Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
            }

            #endregion

            #region *** COMMIT DA TRANSAÇÃO ***

            #region Log.EscreveLog

            MDN_GlobalVars.EscreveLogGeral("Realiza o commit de uma transação", Ldx_Log.EN_NiveisLog.DETALHADO);

            #endregion

            // Commits before the close below, so the control row is saved before the export
            // starts.
            Conexao.Connection.Commit();

            #endregion

            #region Fecha conexão com os dados

            #region Log.EscreveLog

            MDN_GlobalVars.EscreveLogGeral("Vai tentar fechar a conexão com o banco", Ldx_Log.EN_NiveisLog.DETALHADO);

            #endregion

            // The connection is closed before Export_Open is given the path of the pckdb.db3 data
            // file. It is reopened only after the export has finished and been checked.
            if (!Conexao.Connection.Close())
            {
                msgErro = "Não foi possível fechar a conexão com a base de dados!";

                #region Log.EscreveLog

                MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                #endregion

                return false;
            }

            #endregion

            #region Criar arquivo de retorno para atualização 'MDN_Diretorios.DirExportacao + "87654321.zfx" '

            MDN_LdxZFX LdxZFX = new MDN_LdxZFX();
            // If the export cannot be opened, only msgErro is set. Nothing was created, so no
            // deletion runs, and control goes to the reopen at the end.
            if (!LdxZFX.Export_Open(MDN_Diretorios.DirExportacao + "87654321.zfx", MDN_Diretorios.DirDados + "pckdb.db3"))
            {
                msgErro = "Não foi possível criar o arquivo de descarga para atualização de retornos!";

                #region Log.EscreveLog

                MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                #endregion
            }
            else
            {
                // The discharge table is written first and the team second. A failed write closes
                // the export at once, and the partial file is deleted further down.
                if (!MDN_Descarga.Descarregar(ref LdxZFX))
                {
                    msgErro = "Erro ao descarregar a tabela de controle de descarga [TMVSDESCARGA]!";

                    #region Log.EscreveLog

                    MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                    #endregion

                    LdxZFX.Export_Close();
                }
                else if (!MD_Equipe.Descarregar(ref LdxZFX, MDN_GlobalVars.Usuario.Equipe.Codigo))
                {
                    msgErro = "Não foi possível gerar a descarga da tabela de equipe [TMVSEQP]";

                    #region Log.EscreveLog

                    MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                    #endregion

                    LdxZFX.Export_Close();
                }
                else
                {
                    // The export is closed before its format and size are checked, so the checks
                    // see the finished file.
                    LdxZFX.Export_Close();

                    #region  Abrir o arquivo '87654321.zfx' e verificar se existem informações

                    System.IO.FileInfo _arq = new System.IO.FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");

                    #region Log.EscreveLog
                    MDN_GlobalVars.EscreveLogGeral("Vai verificar se o arquivo de input do LMMS não está vazio", Ldx_Log.EN_NiveisLog.DETALHADO);
                    #endregion

                    // The file is rejected when Identify fails or it holds zero bytes. This path
                    // also goes on to the shared deletion below.
                    if (!lmmcwrp.LandixZFX.Identify(MDN_Diretorios.DirExportacao + "87654321.zfx") || _arq.Length == 0)
                    {
                        Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");

                        msgErro = "Não existem informações na descarga para atualização dos retornos!\n\nO arquivo foi removido!";

                        #region Log.EscreveLog
                        MDN_GlobalVars.EscreveLogGeral(msgErro, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                        #endregion
                    }
                    else
                    {
                        #region Log.EscreveLog

                        MDN_GlobalVars.EscreveLogGeral("Vai iniciar a conexão com o banco de dados", Ldx_Log.EN_NiveisLog.DETALHADO);

                        #endregion

                        // Success also needs the connection back. If Open fails here, the file
                        // that passed the check is still deleted and false is returned.
                        if (!Conexao.Connection.Open())
                        {
                            msgErro = "Não foi possível abrir a conexão com a base de dados após a geração do arquivo de descarga!";
                        }
                        else
                        {
                            #region Log.EscreveLog

                            MDN_GlobalVars.EscreveLogGeral("Conexao iniciada com sucesso", Ldx_Log.EN_NiveisLog.DETALHADO);

                            #endregion

                            return true;
                        }
                    }
                    #endregion
                }

                #region Apagar o arquivo de descarga

                // Reached after a failed write, a rejected file or a failed reopen. Only the
                // success return above skips it.
                Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");

                #endregion
            }

            #endregion

            #region Abre a conexão com os dados

            // Every failure after the close ends here and tries once more to reopen the
            // connection. The result of this Open is not checked.
            if (!Conexao.Connection.IsOpen)
                Conexao.Connection.Open();

            #endregion

            return false;
        }
    }
}
