using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Landix
{
    /// <summary>
    /// classe utilizada para geração de LOG´s por parte dos componente do landix
    /// </summary>
    public class Ldx_Log
    {
         #region Declaração do Componente
        /// <summary>
        /// Padrao de codificação do arquivo
        /// </summary>
        private System.Text.Encoding     _encodig;

        /// <summary>
        /// Codificação que junta um Carriage return com um Linefeed, popularmente conhecido como enter.
        /// </summary>
        private byte[] _bytesQuebraLinha = new byte[] { 13, 10 };

        /// <summary>
        /// Descreve informações sobre o arquivo de LOG.
        /// </summary>
        private System.IO.FileInfo _arquivo;

        /// <summary>
        /// Stream do arquivo de LOG.
        /// </summary>
        private System.IO.FileStream _arquivoLog;

        /// <summary>
        /// When true, the date-rotation constructor skips the forced rotation at start-up, so
        /// writing continues into the day's existing file.
        /// </summary>
        private bool _manterArquivosMesmoNome;

        /// <summary>
        /// Indica a quantidade maxima de arquivos de LOG´s para serem armazenados. 
        /// Ao ultrapassar esta quantedidade os arquivos mais antigos sao apagados.
        /// </summary>
        private int _quantidadeLogsRotacionar = 15;

        private long _tamanhoMaximoArquivo;

        /// <summary>
        /// Propriedade do componente que indica o modo de rotacao do componente. 
        /// O componente suporta duas rotacoes: por data ou por tamanho de arquivo.
        /// </summary>
        private EN_TiposRotacaolog _tipoRotacaolog = EN_TiposRotacaolog.NOME_ARQUIVO_DATA_ATUAL;

        /// <summary>
        /// Enumeravel com os niveis de log
        /// </summary>

        public enum EN_NiveisLog
        {
            /// <summary>
            /// Higher numbers mean more detail; a message is written when its level is above NENHUM
            /// and no higher than the configured level.
            /// </summary>
            NENHUM = 0,
            ERRO = 100,
            DINAMICA_DE_USO = 200,
            CHAMADA_BANCO = 300,
            SEQUENCIA_METODOS = 400,
            CALCULO = 500,
            DETALHADO = 600

        }
        /// <summary>
        /// Indicada o nivel de detalhe do log.
        /// </summary>

        private EN_NiveisLog _nivelLog = EN_NiveisLog.DETALHADO;
        #endregion;

        #region Constructores

        /// <summary>
        /// Construtor do componente que utiliza rotacao de arquivos por data.
        /// </summary>
        /// <param name="caminhoCompletoDiretorioArquivo">Caminho do diretorio onde o arquivo de log sera gravado.</param>
        /// <param name="quantidadeLogsRotacionar">Quantidade maxima de arquivos que serao mantidos no pasta.</param>
        /// <param name="manterArquivosMesmoNome">Indica se o nome do arquivo deve ser mantido independente de data.</param>
        /// <param name="nivelLog">Nivel de detalhe no log.</param>
        /// <param name="encodig">Codificacao do arquivo na rotacao.</param>
        public Ldx_Log(string caminhoCompletoDiretorioArquivo, int quantidadeLogsRotacionar, Boolean manterArquivosMesmoNome, EN_NiveisLog nivelLog, Text.Encoding encodig)
        {
            _tipoRotacaolog = EN_TiposRotacaolog.NOME_ARQUIVO_DATA_ATUAL;

            // Files are named log_yyyyMMdd.log; RotacionaLogs_NomeArquivo parses the date back
            // from characters after the four-character prefix.
            _arquivo = new FileInfo(Path.Combine(caminhoCompletoDiretorioArquivo, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));

            _quantidadeLogsRotacionar = quantidadeLogsRotacionar;

            _manterArquivosMesmoNome = manterArquivosMesmoNome;

            _nivelLog = nivelLog;

            _encodig = encodig;

            CriaDiretorioSeNecessario();

            // With manterArquivosMesmoNome false, an existing file for today is rotated away at
            // start-up, so each instance begins a fresh file.
            RotacionaLogs_NomeArquivo(!_manterArquivosMesmoNome);
        }

        /// <summary>
        /// Constutor do componente que roda na modalidade de TAMANHO DE ARQUIVO
        /// </summary>
        /// <param name="tamanhoMaximoArquivo"></param>
        /// <param name="caminhoCompletoArquivo"></param>
        /// <param name="quantidadeLogsRotacionar"></param>
        /// <param name="nivelLog"></param>
        public Ldx_Log(string caminhoCompletoArquivo, int quantidadeLogsRotacionar, long tamanhoMaximoArquivo, EN_NiveisLog nivelLog, Text.Encoding encodig)
        {
            _tipoRotacaolog = EN_TiposRotacaolog.TAMANHO_DE_ARQUIVO;

            _tamanhoMaximoArquivo = tamanhoMaximoArquivo;
            // In size mode the file name is fixed by the caller, and rotation depends only on its
            // length.
            _arquivo = new FileInfo(caminhoCompletoArquivo);

            _quantidadeLogsRotacionar = quantidadeLogsRotacionar;

            _nivelLog = nivelLog;

            _encodig = encodig;

            CriaDiretorioSeNecessario();

        }

        #endregion;

        #region Métodos Internos do Log

        /// <summary>
        /// Classe auxiliar utilizado para auxiliar o processo de rotacao do componente.
        /// Fornece as operacoes de comparacao utilizadas na rotacao dos arquivos.
        /// </summary>
        public class ComparadorExtensoes : IComparer<FileInfo>
        {
            #region IComparer<FileInfo> Members

            /// <summary>
            /// Realiza a comparacao e indica se o arquivo 1 e o segundo devem trocar de posicao.
            /// </summary>
            /// <param name="arquivo1"></param>
            /// <param name="arquivo2"></param>
            /// <returns></returns>
            public int Compare(FileInfo arquivo1, FileInfo arquivo2)
            {
                // Ordinal order on extensions such as .001, .002 sorts the newest rotated file
                // first, because the names are zero-padded to three digits.
                return string.Compare(arquivo1.Extension, arquivo2.Extension);
            }

            #endregion
        }

        /// <summary>
        /// Valida se existe o diretorio antes de escrever o arquivo. Caso nao exista realiza o create.
        /// </summary>
        public void CriaDiretorioSeNecessario()
        {
            if (!_arquivo.Directory.Exists)
            {
                _arquivo.Directory.Create();
                _arquivo.Refresh();
            }
        }
        #endregion

        #region Metodos Internos Arquivo

        /// <summary>
        /// Abre o arquivo para realizar operacoes de escrita.
        /// </summary>
        /// <returns></returns>
        private Boolean AbrirArquivo()
        {
            try
            {
                // Append creates the file if it is missing; any opening error returns false
                // instead of throwing.
                this._arquivoLog = new System.IO.FileStream(_arquivo.FullName, FileMode.Append);
                _arquivo.Refresh();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fecha o arquivo do componente
        /// </summary>

        private void FecharArquivo()
        {
            //Flush e fechamento antes de qualquer move do arquivo.
            this._arquivoLog.Flush();
            this._arquivoLog.Close();
        }
        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Converte um nivel de log em uma descricao textual para passar no arquivo de log.
        /// </summary>
        /// <param name="nivelLog"></param>
        /// <returns></returns>
        private string ObtemDescricaoTipoLog(EN_NiveisLog nivelLog)
        {
            // Padding to 17 characters keeps the level column aligned in the log.
            return nivelLog.ToString().PadRight(17, char.Parse(" "));
        }

        /// <summary>
        /// Escreve o arquivo de log. Verificando antes se é necessário rotacionar os arquivos de log.
        /// </summary>
        /// <param name="textoParaEscrever"></param>
        /// <param name="nivel"></param>
        /// <returns></returns>
        public bool EscreveLog(string textoParaEscrever, EN_NiveisLog nivel)
        {
            // Messages outside the enabled range are skipped but still count as success.
            if ((nivel > EN_NiveisLog.NENHUM) && (nivel <= _nivelLog))
            {
                // Rotation runs before each opening, so a full or outdated file is moved aside
                // before the write.
                RotacionarLogs();

                if (AbrirArquivo())
                {

                    string tag = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + ": ";

                    byte[] msg = _encodig.GetBytes(tag + "[" + ObtemDescricaoTipoLog(nivel) + "]  " + textoParaEscrever);

                    try
                    {
                        _arquivoLog.Write(msg, 0, msg.Length);
                        _arquivoLog.Write(_bytesQuebraLinha, 0, _bytesQuebraLinha.Length);
                        // The file is closed after every entry so rotation can move it later; a
                        // write error leaves the stream open.
                        FecharArquivo();

                        return true;
                    }
                    catch
                    {

                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            return true;
        }
        #endregion

        #region Metodos internos

        /// <summary>
        /// Obtem uma lista com os arquivos de log incrementais, ordenados pela extensao.
        /// </summary>
        /// <returns></returns>
        private List<FileInfo> ObtemlistaLogsAntigos()
        {
            List<FileInfo> logsAntigos = new List<FileInfo>();

            //Obtem os logs incrementais. Compartilhados entre a rotacao diaria e por tamnaho de arquivo
            for (int i = 0; i <= 9; i++)
            {
                // The pattern matches extensions starting with a digit, such as .001 through .999.
                logsAntigos.AddRange(_arquivo.Directory.GetFiles("*." + i.ToString() + "??"));
            }

            logsAntigos.Sort(new ComparadorExtensoes());
            return logsAntigos;
        }

        /// <summary>
        /// Realiza a remocao dos arquivos antigos, de menor prioridade de acordo com a ordem passada no parametro.
        /// Em seguida realiza o rename dos arquivos com um incremental.
        /// </summary>
        /// <param name="logsAntigos"></param>
        private void RenomearLogsSequencialmente(List<FileInfo> logsAntigos)
        {
            // Renaming runs from the oldest down, moving each file up one number, so .001 becomes
            // .002 and nothing overwrites a file not yet moved.
            int contador = logsAntigos.Count + 1;
            logsAntigos.Reverse();
            foreach (FileInfo arquivo in logsAntigos)
            {
                arquivo.MoveTo(Path.ChangeExtension(arquivo.FullName, contador.ToString().PadLeft(3, '0')));
                contador--;
            }
            logsAntigos.Clear();

        }

        /// <summary>
        /// Apaga os aqruivos antigos que ultrapassarm a quantidade desejada.
        /// </summary>
        /// <param name="logsAntigos"></param>
        private void ApagaArquivosDesnecessarios(List<FileInfo> logsAntigos)
        {
            // Leaves room for the current file to become .001: with a limit of 15, old files are
            // trimmed to 13 plus the new one.
            while (logsAntigos.Count >= _quantidadeLogsRotacionar - 1)
            {
                logsAntigos.Last().Delete();
                logsAntigos.Remove(logsAntigos.Last());
            }
        }

        /// <summary>
        /// Realiza o processo de rotacao dos arquivos de log, 
        /// apagando os arquivos mais antigos de acordo com a quantidade limite e renomeando os arquivos existentes.
        /// </summary>
        private void Realiza_Rotacao()
        {
            List<FileInfo> logsAntigos = ObtemlistaLogsAntigos();

            ApagaArquivosDesnecessarios(logsAntigos);

            RenomearLogsSequencialmente(logsAntigos);

            string nomeDir = _arquivo.FullName;

            // The active file becomes .001; a fresh FileInfo on the original path lets the next
            // write create a new file.
            _arquivo.MoveTo(Path.ChangeExtension(_arquivo.FullName, "001"));

            _arquivo = new FileInfo(nomeDir);

        }

        /// <summary>
        /// Eentrada do processo de rotacao para a modalidade de tamanho de arquivo.
        /// </summary>

        private void RotacionaLogs_TamanhoArquivo()
        {
            if (this._arquivo.Exists)
            {
                // The length is counted in whole KB, so the limit is in KB; for example 2047 bytes
                // counts as 1.
                if (Convert.ToInt64(this._arquivo.Length / 1024) >= this._tamanhoMaximoArquivo)
                {
                    Realiza_Rotacao();
                }
            }

        }

        /// <summary>
        /// Procura um arquivo com extensao .log para ser utilizado na parametrizacao da rotacao.
        /// Isso ocorre quando a data do log antigo eh diferente da data corrente e eh feito o rename.
        /// </summary>
        /// <returns></returns>

        private FileInfo EncontraArquivoExtensaoLog()
        {
            FileInfo[] arquivos = _arquivo.Directory.GetFiles("*.log");
            if (arquivos.Length > 0)
            {
                // Only used to decide whether any .log exists; the date itself is read from the
                // current file name.
                return arquivos[0];
            }

            return null;
        }

        /// <summary>
        /// Eentrada do processo de rotacao para a modalidade de NOME_DE_ARQUIVO
        /// </summary>
        /// <param name="forcarRotacao"></param>

        private void RotacionaLogs_NomeArquivo(Boolean forcarRotacao)
        {
            FileInfo arquivoLogAntigo = EncontraArquivoExtensaoLog();

            if (arquivoLogAntigo == null)
                return;

            string[] segmentoNomeArquivoLogAntigo = Path.GetFileNameWithoutExtension(_arquivo.Name).Substring(4).Split("_".ToCharArray());

            // Characters 0-3, 4-5 and 6-7 of the segment give the year, month and day, e.g.
            // 20240131.
            DateTime dataUltimoLog = new DateTime(int.Parse(segmentoNomeArquivoLogAntigo[0].Substring(0, 4)), int.Parse(segmentoNomeArquivoLogAntigo[0].Substring(4, 2)), int.Parse(segmentoNomeArquivoLogAntigo[0].Substring(6, 2)));

            if (_arquivo.Exists)
            {
                // A file dated before today is rotated, so after midnight the new date's file
                // starts empty.
                if ((dataUltimoLog != DateTime.Now.Date) || forcarRotacao)
                {
                    Realiza_Rotacao();
                }
            }

            if (dataUltimoLog != DateTime.Now.Date)
            {
                _arquivo = new FileInfo(Path.Combine(_arquivo.DirectoryName, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
            }
        }

        /// <summary>
        /// Método inicializador de rotação.
        /// </summary>
        private void RotacionarLogs()
        {
            // Refreshes cached file data, since writes and renames since the last call change its
            // size and existence.
            _arquivo.Refresh();
            _arquivo.Directory.Refresh();
            if (_tipoRotacaolog == EN_TiposRotacaolog.TAMANHO_DE_ARQUIVO)
            {
                RotacionaLogs_TamanhoArquivo();
            }
            else
                RotacionaLogs_NomeArquivo(false);
        }

        private enum EN_TiposRotacaolog { NOME_ARQUIVO_DATA_ATUAL = 1, TAMANHO_DE_ARQUIVO = 2 }

        #endregion
    }

}
