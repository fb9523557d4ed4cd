/*
 * Builds printer command streams for several receipt and label printer models and writes them to a
 * file or device path through a BinaryWriter. A caller runs IniciarImpressao, which resolves the
 * code page, opens the output, fills the shared Comandos set for the chosen model and sends its
 * start sequence. The Escrever*, Ativar* and Desativar* methods then append text and style
 * commands, and Finalizar closes the output. Command strings are kept in caret notation and
 * expanded to raw bytes by EscreverASCII, while plain text goes through Escrever(string), which
 * converts it to the selected code page. Write failures come back as false with the ref message
 * set, and each composite method stops at the first failed step.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Modelo
{
    /// <summary>
    /// Holds one output at a time, guarded by _Aberto. An instance must be started with
    /// IniciarImpressao before any text or command is written, and ended with Finalizar, or by the
    /// finalizer, to close the file.
    /// </summary>
    public class MDN_EscPosPrinter
    {
        /// <summary>
        /// The constructor sets TextDevice_Arquivo, which is the case that Abrir, Escrever and
        /// Fechar handle. Serial is read only by Pausa.
        /// </summary>
        public enum ENN_TipoImpressao
        {
            Serial,
            TextDevice_Arquivo
        }

        /// <summary>
        /// Per-model command set, filled by one of the Init_* methods during IniciarImpressao.
        /// String fields use caret notation and are expanded by EscreverASCII. An empty string
        /// writes nothing, so the matching style call becomes a no-op; this happens for every field
        /// on Zebra EPL and for the features some models lack.
        /// </summary>
        public struct Comandos
        {
            public ENN_Codificacao CodificacaoPadrao;
            public string Inicializar;
            public string SetarCodificacao;
            public string QuebraLinha;
            public string Beep;
            public string QuebraPagina;

            public string AtivaItalico;
            public string DesativaItalico;
            public string AtivaSublinhado;
            public string DesativaSublinhado;
            public string AtivaNegrito;
            public string DesativaNegrito;
            public string AtivaInversao;
            public string DesativaInversao;
            public string Fonte_TamanoNormal;
            public string Fonte_TamanhoPequeno;
   
            /// <summary>
            /// Read by PageLengthInIncs and by Init_Epson, which appends a page-length command to
            /// Inicializar only when this value is between 1 and 22.
            /// </summary>
            public int TamanhoPaginaPolegadas;
            
            public string AlinharCentro;
            public string AlinharEsquerda;

            public string FinalizarLinha;
        }

        private MDN_EscPosPrinter.ENN_TipoImpressao _TipoImpressao = MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo;

        private ENN_ModeloImpressora _Modelo;
        /// <summary>
        /// The constructor replaces this default. Abrir deletes and recreates whatever path this
        /// names.
        /// </summary>
        private string _NomeDeviceOuArquivo = "LPT1";
       
        /// <summary>
        /// The stream and the writer over it are created together in Abrir and closed together by
        /// CloseCustomFile. All byte and text output goes through _BW_Stream.
        /// </summary>
        private FileStream _StreamArquivo;
        private BinaryWriter _BW_Stream;

   
        /// <summary>
        /// Filled by the Init_* method that matches _Modelo. Before IniciarImpressao its string
        /// fields are null.
        /// </summary>
        private Comandos _Comandos;
        /// <summary>
        /// True between a successful Abrir and Fechar. Every Escrever overload refuses to write
        /// while it is false. Abrir returns early when it is already true, and Fechar returns early
        /// when it is already false.
        /// </summary>
        private bool _Aberto;
        /// <summary>
        /// Its numeric value is passed to Encoding.GetEncoding as a code page number.
        /// GetComandoCodificacao also matches it to pick the model's code-page command.
        /// </summary>
        private ENN_Codificacao _Codificacao ;

        /// <summary>
        /// Milliseconds that Pausa sleeps after each text or command write. Zero or a negative
        /// value disables the pause.
        /// </summary>
        private int _pausaPorLinha;

        /// <summary>
        /// Target encoding resolved by InstanciaEncoder. It stays null until IniciarImpressao has
        /// run.
        /// </summary>
        private Encoding _Encoding;
        /// <summary>
        /// Zebra EPL font number placed in each text field. The normal-size call at job start sets
        /// it to 4, and the small-size call sets it to 3.
        /// </summary>
        private int _tamanhoFonte;

        public MDN_EscPosPrinter.ENN_TipoImpressao TipoImpressao
        {
            get { return this._TipoImpressao; }
        }

        /// <summary>
        /// Only takes effect through Pausa, which sleeps only when the output type is Serial.
        /// </summary>
        public int TempoPausaPorLinha //milis segundos
        {
            get { return _pausaPorLinha; }
            set { _pausaPorLinha = value; }
        }

        /// <summary>
        /// Exposes the command-set page length that Init_Epson turns into a page-length command.
        /// </summary>
        public int PageLengthInIncs
        {
            get { return _Comandos.TamanhoPaginaPolegadas; }
        }

        /// <summary>
        /// Escrever(string) converts text into this encoding, so the property is null until
        /// InstanciaEncoder runs at the start of IniciarImpressao.
        /// </summary>
        public Encoding Codificacao
        {
            get { return _Encoding; }
        }


        /// <summary>
        /// Zebra EPL dot coordinates for the next text field. x stays at 5. y is reset to 100 by
        /// Init_Zebra and grows by 30 in Escrever(string) before each field.
        /// </summary>
        private int _posicaoHorizontal = 5;
        private int _posicaoVertical  = 100;

        /// <summary>
        /// Only stores the settings. No file is opened and no encoding is resolved until
        /// IniciarImpressao runs.
        /// </summary>
        public MDN_EscPosPrinter(ENN_ModeloImpressora Modelo, ENN_Codificacao Codificacao, string NomeDeviceOuArquivo)
        {
            this._TipoImpressao = ENN_TipoImpressao.TextDevice_Arquivo;
            _Modelo = Modelo;
            _Codificacao = Codificacao;
            _NomeDeviceOuArquivo = NomeDeviceOuArquivo;
        }

      

        /// <summary>
        /// Creates the output from scratch: any existing file at the path is deleted first, then a
        /// FileStream and a BinaryWriter over it are created. Each expected exception becomes a
        /// specific message and false. _Aberto becomes true only after both objects exist. Calling
        /// it while already open returns true and keeps the current stream, which is what happens
        /// when IniciarImpressao is called twice.
        /// </summary>
        private bool Abrir(ref string mensagemErro)
        {
            if (this._Aberto)
                return true;

            switch (this._TipoImpressao)
            {
                case MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo:
                    try
                    {
                        // Deleting first means each job replaces the previous output instead of
                        // appending to it.
                        if (System.IO.File.Exists(this._NomeDeviceOuArquivo))
                            System.IO.File.Delete(this._NomeDeviceOuArquivo);

                        this._StreamArquivo = new FileStream(this._NomeDeviceOuArquivo, FileMode.Create);
                    }
                    catch (ArgumentNullException)
                    {
                        mensagemErro = "Erro ao criar FileStream. Argumento nulo.";
                        return false;
                    }
                    catch (System.Security.SecurityException)
                    {
                        mensagemErro = "Erro ao criar FileStream. Falha de segurança.";
                        return false;
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        mensagemErro = "Erro ao criar FileStream. Arquivo não encontrado.";
                        return false;
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                        mensagemErro = "Erro ao criar FileStream. Diretório nao encontrado.";
                        return false;
                    }
                    catch (System.IO.PathTooLongException)
                    {
                        mensagemErro = "Erro ao criar FileStream. Caminho longo demais.";
                        return false;
                    }
                    catch (Exception)
                    {
                        mensagemErro = "Erro ao criar FileStream.";
                        return false;
                    }
                    // If the writer cannot be created, the method returns false and _Aberto stays
                    // false.
                    try
                    {
                        this._BW_Stream = new BinaryWriter(this._StreamArquivo);
                    }
                    catch (Exception)
                    {
                        mensagemErro = "Erro ao criar BinaryStream. Argumento nulo ou inválido.";
                        return false;
                    }
                    break;
            }

            // Set only after every step of the output case has succeeded, so the write methods
            // never see a half-opened output as ready.
            this._Aberto = true;

            return true;
        }

        /// <summary>
        /// Ends the job. For Zebra EPL it first appends the closing line from Zebra_Final_Arquivo,
        /// then closes the writer and stream and clears _Aberto.
        /// </summary>
        private void Fechar()
        {
            if (!this._Aberto)
                return;

            switch (this._TipoImpressao)
            {
                case MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo:

                // This write must come before CloseCustomFile and before _Aberto is cleared,
                // because EscreverASCII goes through Escrever(byte), which needs an open job. Any
                // error from it lands in a local message and is not reported to the caller.
                if (_Modelo == ENN_ModeloImpressora.Zebra_EPL)
                {
                    string mensagemErro = "";
                    EscreverASCII(this.Zebra_Final_Arquivo(), ref mensagemErro); 
                }
                  
                CloseCustomFile();

                    break;
            }

            this._Aberto = false;
        }

        /// <summary>
        /// Writes one raw byte with no code-page conversion and no pause. The caret expansion and
        /// the barcode parameter bytes rely on this. Returns false with a message if the job is not
        /// open or the write throws.
        /// </summary>
        public bool Escrever(byte b, ref string mensagemErro)
        {
            if (!this._Aberto)
            {
                mensagemErro = "A impressão ainda não foi inicializada.";
                return false;
            }

            switch (this._TipoImpressao)
            {
                case MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo:
                    try
                    {
                        this._BW_Stream.Write(new byte[] { b });
                    }
                    catch (ArgumentNullException)
                    {
                        mensagemErro = "Erro ao imprimir byte. Argumento nulo";
                        return false;
                    }
                    catch (Exception)
                    {
                        mensagemErro = "Erro ao imprimir byte.";
                        return false;
                    }
                    break;
            }

            return true;
        }


        /// <summary>
        /// Writes text in the selected code page. The string is first encoded as UTF-16, then
        /// Encoding.Convert maps those bytes to Codificacao, so characters the code page lacks are
        /// handled by that encoding's fallback. Caret sequences are not expanded here, so a '^' is
        /// printed as it is. A pause follows a successful write.
        /// </summary>
        public bool Escrever(string str, ref string mensagemErro)
        {
            if (!this._Aberto)
            {
                mensagemErro = "A impressão ainda não foi iniciada.";
                return false;
            }

            switch (this._TipoImpressao)
            {
                case MDN_EscPosPrinter.ENN_TipoImpressao.TextDevice_Arquivo:
                    Encoding uni = Encoding.Unicode;

                    #region ZEBRA 

                    // On Zebra EPL every call becomes its own positioned text field. The vertical
                    // position grows by 30 dots before each field, so the first text lands at y =
                    // 130 and the next at 160. The position is reset by Init_Zebra when each job
                    // starts.
                    if(_Modelo == ENN_ModeloImpressora.Zebra_EPL)
                    {
                        _posicaoVertical += 30;
                        // Example with the normal font (4) and the text "Total" on the first call:
                        // the string written becomes A5,130,0,4,1,1,N,"Total" followed by a
                        // newline.
                        str = this.Zebra_ASCII_Text(this._posicaoHorizontal, this._posicaoVertical, 0, this._tamanhoFonte, 1, 1, false, str);
                    }

                    #endregion


                    // Codificacao is resolved before Abrir in IniciarImpressao, the only caller of
                    // Abrir, so it is non-null whenever _Aberto is true.
                    byte[] uniBytes = uni.GetBytes(str);

                    byte[] convertedBytes = Encoding.Convert(uni, Codificacao, uniBytes);
                    try
                    {
                        this._BW_Stream.Write(convertedBytes);
                    }
                    catch (ArgumentNullException)
                    {
                        mensagemErro = "Erro ao imprimir byte. Argumento nulo";
                        return false;
                    }
                    catch (Exception)
                    {
                        mensagemErro = "Erro ao imprimir byte.";
                        return false;
                    }
                    break;
            }

            this.Pausa();


            return true;
        }

        /// <summary>
        /// Expands caret notation into raw bytes. A '^' is dropped and the following character is
        /// replaced by its code minus 64, so "^A" becomes byte 1 and "^M" becomes byte 13. Every
        /// other character is sent as its own code through Escrever(byte). The method stops at the
        /// first failed byte and pauses once after the whole string. An empty string writes nothing
        /// and returns true. Characters above 255 make Convert.ToByte throw instead of returning
        /// false.
        /// </summary>
        public bool EscreverASCII(string Str, ref string mensagemErro)
        {
            for (int i = 0; i < Str.Length; i++)
            {
                char c = Str[i];

                if (c == '^')
                    c = Convert.ToChar(Convert.ToByte(Str[++i]) - 64);

                if (!this.Escrever(Convert.ToByte(c), ref mensagemErro))
                    return false;
            }
            this.Pausa();

            return true;
        }

        /// <summary>
        /// Ends the current line with the model's line-break command. For Zebra EPL nothing is
        /// written, since each text call already becomes its own field.
        /// </summary>
        public bool EscreverLinha(ref string mensagemErro)
        {
            if (!this._Aberto)
            {
                mensagemErro = "A impressão ainda não foi iniciada.";
                return false;
            }

            return this.QuebrarLinha(ref mensagemErro);
        }
        /// <summary>
        /// Writes the text, then a line break. If the text write fails, the break is skipped.
        /// </summary>
        public bool EscreverLinha(string str, ref string mensagemErro)
        {
            if (!this._Aberto)
            {
                mensagemErro = "A impressão ainda não foi iniciada.";
                return false;
            }

            if (!this.Escrever(str, ref mensagemErro))
                return false;

            return this.QuebrarLinha(ref mensagemErro);
        }
        /// <summary>
        /// Wraps the text in the model's bold on and off commands. On Zebra EPL both commands are
        /// no-ops, so only the text field is written.
        /// </summary>
        public bool EscreverNegrito(string str, ref string mensagemErro)
        {
            if (!this.AtivarNegrito(ref mensagemErro))
                return false;

            if (!this.Escrever(str, ref mensagemErro))
                return false;

            return this.DesativarNegrito(ref mensagemErro);
        }
        /// <summary>
        /// Each overload taking cols cuts or pads the text to exactly cols characters with LocalPad
        /// before styling it.
        /// </summary>
        public bool EscreverNegrito(string str, int cols, ref string mensagemErro)
        {
            return this.EscreverNegrito(this.LocalPad(str, cols), ref mensagemErro);
        }
        /// <summary>
        /// Lukhan, Leopardo_A7 and Zebra EPL have empty italic commands, so for them only the text
        /// is written.
        /// </summary>
        public bool EscreverItalico(string str, ref string mensagemErro)
        {
            if (!this.AtivarItalico(ref mensagemErro))
                return false;

            if (!this.Escrever(str, ref mensagemErro))
                return false;

            return this.DesativarItalico(ref mensagemErro);
        }
        public bool EscreverItalico(string str, int cols, ref string mensagemErro)
        {
            return this.EscreverItalico(this.LocalPad(str, cols), ref mensagemErro);
        }

        public bool EscreverSublinhado(string str, ref string mensagemErro)
        {
            if (!this.AtivarSublinhado(ref mensagemErro))
                return false;

            if (!this.Escrever(str, ref mensagemErro))
                return false;

            return this.DesativarSublinhado(ref mensagemErro);
        }
        public bool EscreverSublinhado(string str, int cols, ref string mensagemErro)
        {
            return this.EscreverSublinhado(this.LocalPad(str, cols), ref mensagemErro);
        }

        /// <summary>
        /// Epson_ESCP, Lukhan and Zebra EPL have empty inversion commands. Datecs and Leopardo_A7
        /// send real commands.
        /// </summary>
        public bool EscreverInvertido(string str, ref string mensagemErro)
        {
            if (!this.AtivarInversao(ref mensagemErro))
                return false;

            if (!this.Escrever(str, ref mensagemErro))
                return false;

            return this.DesativarInversao(ref mensagemErro);
        }
        public bool EscreverInvertido(string str, int cols, ref string mensagemErro)
        {
            return this.EscreverInvertido(this.LocalPad(str, cols), ref mensagemErro);
        }

        /// <summary>
        /// Datecs and the default branch both send the command-set string. The Zebra branch returns
        /// true without writing, which matches its empty command fields.
        /// </summary>
        public bool AtivarNegrito(ref string mensagemErro)
        {
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.AtivaNegrito, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return true;
                default:
                    return this.EscreverASCII(this._Comandos.AtivaNegrito, ref mensagemErro);
            }
        }
        public bool DesativarNegrito(ref string mensagemErro)
        {
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.DesativaNegrito, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return true;
                default:
                    return this.EscreverASCII(this._Comandos.DesativaNegrito, ref mensagemErro);
            }
        }

        /// <summary>
        /// Unlike the bold methods, these do not switch on the model. They rely on the command-set
        /// string, which is empty wherever the model has no such command.
        /// </summary>
        public bool AtivarItalico(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.AtivaItalico, ref mensagemErro);
        }
        public bool DesativarItalico(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.DesativaItalico, ref mensagemErro);
        }

        public bool AtivarSublinhado(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.AtivaSublinhado, ref mensagemErro);
        }
        public bool DesativarSublinhado(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.DesativaSublinhado, ref mensagemErro);
        }

        public bool AtivarInversao(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.AtivaInversao, ref mensagemErro);
        }
        public bool DesativarInversao(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.DesativaInversao, ref mensagemErro);
        }

        /// <summary>
        /// For Zebra EPL the size is not a command but the font number kept for later text fields;
        /// other models write the normal-size command at once. IniciarImpressao calls this last, so
        /// Zebra text starts with font 4.
        /// </summary>
        public bool AtivarTamanhoFonteNormal(ref string mensagemErro)
        {
           switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.Fonte_TamanoNormal, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return this.ConfigurarFonteNormalZebraEPL();
                default:
                    return this.EscreverASCII(this._Comandos.Fonte_TamanoNormal, ref mensagemErro);

            }            
        }

        /// <summary>
        /// Centers, optionally turns on bold, writes the line, turns off bold and then restores
        /// left alignment. After a successful call the alignment is therefore left. A failure
        /// part-way returns false and can leave centering or bold active.
        /// </summary>
        public bool EscreverLinhaCentralizado(string Texto, bool Negrito, ref string mensagemErro)
        {
            if (!this.AtivarAlinhamentoCentralizado(ref mensagemErro))
                return false;

            if(Negrito)
                if (!this.AtivarNegrito(ref mensagemErro))
                    return false;
            
            if (!this.EscreverLinha(Texto, ref mensagemErro))
                return false;

            if (Negrito)
                if (!this.DesativarNegrito(ref mensagemErro))
                    return false;

            return this.AtivarAlinhamentoEsquerda(ref mensagemErro);
        }

        /// <summary>
        /// Mirrors the normal-size method: Zebra EPL stores font 3, and other models write the
        /// small-size command.
        /// </summary>
        public bool AtivarTamanhoFontePequeno(ref string mensagemErro)
        {
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.Fonte_TamanhoPequeno, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return this.ConfigurarFontePequenaZebraEPL();
                default:
                    return this.EscreverASCII(this._Comandos.Fonte_TamanhoPequeno, ref mensagemErro);

            }
        }

        /// <summary>
        /// Used by the barcode routines and the centered-line method to restore alignment. Zebra
        /// EPL ignores alignment and returns true.
        /// </summary>
        private bool AtivarAlinhamentoEsquerda(ref string mensagemErro)
        {
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.AlinharEsquerda, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return true;
                default:
                    return this.EscreverASCII(this._Comandos.AlinharEsquerda, ref mensagemErro);

            }
        }
        private bool AtivarAlinhamentoCentralizado(ref string mensagemErro)
        {
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.AlinharCentro, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL:
                    return true;
                default:
                    return this.EscreverASCII(this._Comandos.AlinharCentro, ref mensagemErro);

            }
        }

        private bool FinalizarLinha(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.FinalizarLinha, ref mensagemErro);
        }

        /// <summary>
        /// Zebra EPL returns true without writing. Every other model writes its QuebraLinha string.
        /// </summary>
        public bool QuebrarLinha(ref string mensagemErro)
        {
            

            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.EscreverASCII(this._Comandos.QuebraLinha, ref mensagemErro);
                case ENN_ModeloImpressora.Zebra_EPL :
                    return true;
                default:
                    return this.EscreverASCII(this._Comandos.QuebraLinha, ref mensagemErro);

            }
        }

        /// <summary>
        /// Sleeps for TempoPausaPorLinha milliseconds only when the output type is Serial and the
        /// pause is positive. The sleep blocks the calling thread.
        /// </summary>
        private void Pausa()
        {
            if (this._TipoImpressao == ENN_TipoImpressao.Serial && this._pausaPorLinha > 0)
                Thread.Sleep(this._pausaPorLinha);
        }

        /// <summary>
        /// Sends 1-D barcodes to the routine for the model. Epson_ESCP, Zebra_EPL and any other
        /// model get an error message and false, with nothing written.
        /// </summary>
        public bool ImprimirCodigoBarras(ENN_TipoCodigoBarras TipoCodigoBarras, string CodigoBarras, ENN_CodigoBarras_PosicaoHRI PosicaoHRI, ref string mensagemErro)
        {
            switch (this._Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.PrintBarCode_DATECS(TipoCodigoBarras, CodigoBarras, PosicaoHRI, ref mensagemErro);
                case ENN_ModeloImpressora.Lukhan:
                    return this.PrintBarCode_LUKAN(TipoCodigoBarras, CodigoBarras, PosicaoHRI, ref mensagemErro);
                case ENN_ModeloImpressora.Leopardo_A7:
                    return this.PrintBarCode_LEOPARDO_A7(TipoCodigoBarras, CodigoBarras, PosicaoHRI, ref mensagemErro);
                default:
                    mensagemErro = "Código de barras 1-D não suportado pela impressora.";
                    break;
            }
            return false;
        }

        /// <summary>
        /// PDF417 is sent only for Datecs. Every other model returns false with a message.
        /// </summary>
        public bool ImprimirCodigoBarras_PDF417(ENN_TipoPDF417 Tipo, ENN_PDF417_ModoEncode ModoEncode, int ECCL, int Tamanho, string CodigoBarras, ref string mensagemErro)
        {
            switch (this._Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.PrintBarCodePDF417_DATECS(Tipo, ModoEncode, ECCL, Tamanho, CodigoBarras, ref mensagemErro);
                default:
                    mensagemErro = "Código de barras 2-D não suportado pela impressora.";
                    break;
            }
            return false;
        }

        /// <summary>
        /// QR codes are sent only for Datecs. Every other model returns false with a message.
        /// </summary>
        public bool ImprimirCodigoBarras_QRCode(int SimbleSize, int ECCL, string CodigoBarras, ref string mensagemErro)
        {
            switch (this._Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    return this.PrintBarCodeQRCode_DATECS(SimbleSize, ECCL, CodigoBarras, ref mensagemErro);
                default:
                    mensagemErro = "Código de barras 2-D não suportado pela impressora.";
                    break;
            }
            return false;
        }

        /// <summary>
        /// Prints a block of Portuguese accented letters through EscreverLinha. Each line passes
        /// through code-page conversion, so the printout shows how the printer renders those
        /// characters under Codificacao.
        /// </summary>
        public bool Teste_ImprimeAcentos_ptBR(ref string mensagemErro)
        {

            string[] linhas = new string[] { "-----------------------",
                "   Portuguese Acents   ",
                "-----------------------",
                "áâãàÁÂÃÀéêÉÊíÍóôõÓÔÕúÚü",
                "-----------------------"
                };

            foreach (string linha in linhas)
                if (!this.EscreverLinha(linha, ref mensagemErro))
                    return false;

            return true;

        }

        /// <summary>
        /// Prints a grid labelled by hex digits: the row label is the high digit and the column
        /// header is the low digit. For example, row 4, column 1 holds 'A', code 0x41. Every line
        /// passes through code-page conversion in EscreverLinha.
        /// </summary>
        public bool Teste_ImprimeAscii(ref string mensagemErro)
        {

            string[] linhas = new string[] { "- ----------------",
                "     Ascii Table  ",
                "- ----------------",
                "  0123456789ABCDEF",
                "2  !\"#$%&'()*+,-./",
                "3 0123456789:;<=>?",
                "4 @ABCDEFGHIJKLMNO",
                "5 PQRSTUVWXYZ[\\]^_",
                "6 `abcdefghijklmno",
                "7 pqrstuvwxyz{|}~\u007F",
                "8 €\u0081‚ƒ„…†‡ˆ‰Š‹Œ\u008DŽ\u008F",
                "9 \u0090‘’“”•–—˜™š›œ\u009DžŸ",
                "A \u00A0¡¢£¤¥¦§¨©ª«¬\u00AD®¯",
                "B °±²³´µ¶·¸¹º»¼½¾¿",
                "C ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏ",
                "D ÐÑÒÓÔÕÖ×ØÙÚÛÜÝÞß",
                "E àáâãäåæçèéêëìíîï",
                "F ðñòóôõö÷øùúûüýþÿ",
                "- ----------------"
                };

            foreach (string linha in linhas)
                if (!this.EscreverLinha(linha, ref mensagemErro))
                    return false;

            return true;

        }


        /// <summary>
        /// Writes the model's beep command. For Zebra EPL it is empty, so nothing is sent.
        /// </summary>
        public bool GeraBipImpressora(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.Beep, ref mensagemErro);
        }
        /// <summary>
        /// Cuts text longer than cols, then right-pads shorter text with spaces to exactly cols
        /// characters. For example, "Produto" with 4 gives "Prod", and "Pao" with 5 gives "Pao"
        /// plus two spaces. With cols 0 the result is an empty string.
        /// </summary>
        private string LocalPad(string str, int cols)
        {
            if (str.Length > cols)
                str = str.Substring(0, cols);
            return cols > 0 ? str.PadRight(cols, ' ') : str.PadLeft(cols, ' ');
        }
        /// <summary>
        /// Writes the page-break command. It is empty for Zebra EPL.
        /// </summary>
        public bool QuebrarPagina(ref string mensagemErro)
        {
            return this.EscreverASCII(this._Comandos.QuebraPagina, ref mensagemErro);
        }

        /// <summary>
        /// Resolves the encoding from the numeric value of _Codificacao. An unsupported code page
        /// sets a message and returns false, which stops IniciarImpressao before the output is
        /// opened.
        /// </summary>
        private bool InstanciaEncoder(ref string mensagemErro)
        {
            try
            {
                this._Encoding = Encoding.GetEncoding((Int32)_Codificacao);
            }
            catch (System.NotSupportedException)
            {
                mensagemErro = "Codificação não suportada.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts a job in a fixed order: resolve the encoding, open the output, fill _Comandos for
        /// the model, write the initialisation and code-page commands, then select the normal font
        /// size. The encoding comes first because text writes convert into it. The Init_* call must
        /// come before the writes because they read the strings it sets. Calling it again while
        /// open keeps the stream but rebuilds the commands and sends the start sequence again.
        /// </summary>
        public bool IniciarImpressao(ref string mensagemErro)
        {
            if (!this.InstanciaEncoder(ref mensagemErro))
                return false;

            if (!this.Abrir(ref mensagemErro))
                return false;

            
           
            switch (_Modelo)
            {
                case ENN_ModeloImpressora.Datecs:
                    this.Init_DATECS();
                    break;
                case ENN_ModeloImpressora.Lukhan:
                    this.Init_LUKAN();
                    break;
                case ENN_ModeloImpressora.Epson_ESCP:
                    this.Init_Epson();
                    break;
                case ENN_ModeloImpressora.Zebra_EPL:
                    this.Init_Zebra();
                    break;
                case ENN_ModeloImpressora.Leopardo_A7:
                    Init_LEOPARDO_A7();
                    break;
                default:
                    break;
            }


            if (!this.EscreverASCII(this._Comandos.Inicializar, ref mensagemErro))
                return false;
            if (!this.EscreverASCII(this._Comandos.SetarCodificacao, ref mensagemErro))
                return false;

            // An extra pause after the start sequence, on top of the one at the end of each
            // EscreverASCII call. It applies only to serial output.
            this.Pausa();

            if (!this.AtivarTamanhoFonteNormal(ref mensagemErro))
                return false;

            return true;
        }

        /// <summary>
        /// Public end of a job. Without this call the file stays open until the finalizer runs.
        /// </summary>
        public void Finalizar()
        {
            this.Fechar();
        }

        /// <summary>
        /// Returns the caret-notation command that selects the Western 1252 table for Datecs,
        /// Epson_ESCP, Lukhan and Leopardo_A7. Any other code page or model yields an empty string,
        /// so no table command is sent. The Init_* methods call it, so _Modelo and _Codificacao
        /// must already be set, which the constructor does.
        /// </summary>
        private string GetComandoCodificacao()
        {
            switch (this._Modelo)
            {
                case ENN_ModeloImpressora.Datecs:

                    switch (this._Codificacao)
                    {
                        case ENN_Codificacao.WESTERN_1252:     
                            return "^[u^M";                   
                        default:
                            return "";
                    }

                case ENN_ModeloImpressora.Epson_ESCP:

                    switch (this._Codificacao)
                    {
                        case ENN_Codificacao.WESTERN_1252:
                            return "^[t^[V"; //set charset+ set euro
                        default:
                            return "";
                    }

                case ENN_ModeloImpressora.Lukhan:

                    switch (this._Codificacao)
                    {
                        case ENN_Codificacao.WESTERN_1252:
                            return "^[t^X"; //set charset+ set euro
                        default:
                            return "";
                    }

                case ENN_ModeloImpressora.Leopardo_A7:

                    switch (this._Codificacao)
                    {
                        case ENN_Codificacao.WESTERN_1252:
                            return "^[u^M";
                        default:
                            return "";
                    }


                default:
                    return "";
            
            }
        }

        public bool ImprimirArquivo(ref string mensagem)
        {
            return true;

        }

        #region DATECS

        /// <summary>
        /// Fills every command-set field with Datecs commands in caret notation, taking the
        /// code-page command from GetComandoCodificacao. The strings are expanded only when they
        /// are written through EscreverASCII.
        /// </summary>
        private void Init_DATECS()
        {
            this._Comandos.CodificacaoPadrao = ENN_Codificacao.WESTERN_1252;
            this._Comandos.Inicializar = "^[@";
            this._Comandos.SetarCodificacao = GetComandoCodificacao();
            this._Comandos.QuebraLinha = "^M^J";
            this._Comandos.Beep = "^G";
            this._Comandos.QuebraPagina = "^L";

            this._Comandos.AtivaItalico = "^[I1";
            this._Comandos.DesativaItalico = "^[I0";
            this._Comandos.AtivaSublinhado = "^[-1";
            this._Comandos.DesativaSublinhado = "^[-0";
            this._Comandos.AtivaNegrito = "^[E1";
            this._Comandos.DesativaNegrito = "^[E0";
            this._Comandos.AtivaInversao = "^]B1";
            this._Comandos.DesativaInversao = "^]B0";
            this._Comandos.Fonte_TamanoNormal = "^[!^@";
            this._Comandos.Fonte_TamanhoPequeno = "^[!^A";

            this._Comandos.AlinharCentro = "^[a1";
            this._Comandos.AlinharEsquerda = "^[a0";
            this._Comandos.FinalizarLinha = "0A";
        }

        /// <summary>
        /// Sends a Datecs 1-D barcode as a series of settings followed by the data. The order is:
        /// HRI font, the bar width and height settings from the two regions, centering and HRI
        /// position. Then comes the barcode command with its type byte, length byte and text, and
        /// finally left alignment and a line break. An unsupported type returns false after the
        /// font command has already been sent.
        /// </summary>
        private bool PrintBarCode_DATECS(ENN_TipoCodigoBarras TipoCodigoBarras, string CodigoBarras, ENN_CodigoBarras_PosicaoHRI posicaoHRI, ref string mensagemErro)
        {
            string compRestante = "";
            // Every listed type replaces this initial value. An unlisted type returns before the
            // value is used.
            byte tipoCodigoBarrasByte = 0x41;

            if (!this.EscreverASCII("^]f0", ref mensagemErro))
                return false;

            #region TIPO CODIGO DE BARRAS
            switch (TipoCodigoBarras)
            {
                case ENN_TipoCodigoBarras.UPCA:
                    tipoCodigoBarrasByte = 0x41;
                    break;
                case ENN_TipoCodigoBarras.UPCE:
                    tipoCodigoBarrasByte = 0x42;
                    break;
                case ENN_TipoCodigoBarras.EAN8:
                    tipoCodigoBarrasByte = 0x44;
                    break;
                case ENN_TipoCodigoBarras.EAN13:
                    tipoCodigoBarrasByte = 0x43;
                    break;
                case ENN_TipoCodigoBarras.ITF:
                    tipoCodigoBarrasByte = 0x46;
                    break;
                case ENN_TipoCodigoBarras.CODBAR:
                    tipoCodigoBarrasByte = 0x47;
                    break;
                case ENN_TipoCodigoBarras.CODE39:
                    tipoCodigoBarrasByte = 0x45;
                    break;
                case ENN_TipoCodigoBarras.CODE93:
                    tipoCodigoBarrasByte = 0x48;
                    break;
                case ENN_TipoCodigoBarras.CODE128:
                    tipoCodigoBarrasByte = 0x49;
                    break;
                case ENN_TipoCodigoBarras.CODE128Auto:
                    tipoCodigoBarrasByte = 0x4B;
                    break;
                default:
                    mensagemErro = "Tipo de código de barras não suportado.";
                    return false;
            }
            #endregion

            #region COMPRIMENTO DA BARRA
            if (!this.EscreverASCII("^]w", ref mensagemErro))
                return false;
            // Parameters are written as raw bytes with Escrever(byte), so they are neither
            // caret-expanded nor code-page converted.
            if (!this.Escrever((byte)3, ref mensagemErro))
                return false;
            #endregion

            #region ALTURA DA BARRA DO CÓDIGO DE BARRAS
            if (!this.EscreverASCII("^]h", ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(80), ref mensagemErro))
                return false;
            #endregion

            if (!this.AtivarAlinhamentoCentralizado(ref mensagemErro))
                return false;


            #region POSIÇÃO HRI

            // An HRI value outside the four cases leaves the suffix empty, so only the "^]H"
            // prefix is sent.
            switch(posicaoHRI)
            {
                case ENN_CodigoBarras_PosicaoHRI.NaoImprime:
                    compRestante = "0";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Acima:
                    compRestante = "1";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Abaixo:
                    compRestante = "2";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.AcimaEEmbaixo:
                    compRestante = "3";
                    break;
            }
            if (!this.EscreverASCII("^]H"+ compRestante, ref mensagemErro))
                return false;
            #endregion

            if (!this.EscreverASCII("^]k", ref mensagemErro))
                return false;

            if (!this.Escrever(tipoCodigoBarrasByte, ref mensagemErro))
                return false;

            // The length is sent as one byte, so CodigoBarras must be at most 255 characters. A
            // longer string makes Convert.ToByte throw.
            if (!this.Escrever(Convert.ToByte(CodigoBarras.Length), ref mensagemErro))
                return false;

            // The data goes through Escrever(string), so it is code-page converted and a '^' is
            // sent literally.
            if (!this.Escrever(CodigoBarras, ref mensagemErro))
                return false;

            if (!this.AtivarAlinhamentoEsquerda(ref mensagemErro))
                return false;

            return this.EscreverLinha(ref mensagemErro);
        }


        /// <summary>
        /// Sends Tipo, ModoEncode, ECCL and Tamanho as one byte each, then the data length as two
        /// bytes with the low byte first: 300 characters gives 0x2C, then 0x01. ECCL and Tamanho
        /// must fit in 0 to 255, or Convert.ToByte throws.
        /// </summary>
        private bool PrintBarCodePDF417_DATECS(ENN_TipoPDF417 Tipo, ENN_PDF417_ModoEncode ModoEncode, int ECCL, int Tamanho, string CodigoBarras, ref string mensagemErro)
        {
            byte ComprimentoMenorByte = Convert.ToByte(CodigoBarras.Length & 0x00FF);
            // The mask and shift keep bits 8 to 15, so lengths of 65536 or more lose their upper
            // bits.
            byte ComprimentoMaiorByte = Convert.ToByte((CodigoBarras.Length & 0xFF00) >> 8 & 0x00FF);


            if (!this.EscreverASCII("^]Q2", ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(Tipo == ENN_TipoPDF417.Truncar ? 0x01 : 0x00), ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(ModoEncode == ENN_PDF417_ModoEncode.Binario ? 0x01 : 0x00), ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(ECCL), ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(Tamanho), ref mensagemErro))
                return false;

            if (!this.Escrever(ComprimentoMenorByte, ref mensagemErro))
                return false;
            if (!this.Escrever(ComprimentoMaiorByte, ref mensagemErro))
                return false;

            // The data is written with EscreverASCII, so each character is sent as its own code
            // without code-page conversion, and a '^' consumes the character after it.
            return this.EscreverASCII(CodigoBarras, ref mensagemErro);
        }

        /// <summary>
        /// Same layout as the PDF417 routine, except that only ECCL and the two length bytes (low
        /// first) come before the data.
        /// </summary>
        private bool PrintBarCodeQRCode_DATECS(int SimbleSize, int ECCL, string CodigoBarras, ref string mensagemErro)
        {
            byte ComprimentoMenorByte = Convert.ToByte(CodigoBarras.Length & 0x00FF);
            byte ComprimentoMaiorByte = Convert.ToByte((CodigoBarras.Length & 0xFF00) >> 8 & 0x00FF);

            if (!this.EscreverASCII("^]Q6", ref mensagemErro))
                return false;
            if (!this.Escrever(Convert.ToByte(ECCL), ref mensagemErro))
                return false;
            if (!this.Escrever(ComprimentoMenorByte, ref mensagemErro))
                return false;
            if (!this.Escrever(ComprimentoMaiorByte, ref mensagemErro))
                return false;

            return this.EscreverASCII(CodigoBarras, ref mensagemErro);
        }


        #endregion //DATECS

        #region LUKHAN
        /// <summary>
        /// Lukhan command set. Italic and inversion are empty, and font size uses a different pair
        /// of commands from Datecs.
        /// </summary>
        private void Init_LUKAN()
        {
            this._Comandos.CodificacaoPadrao = ENN_Codificacao.WESTERN_1252;
            this._Comandos.Inicializar = "^[@";
            this._Comandos.SetarCodificacao = GetComandoCodificacao();
            this._Comandos.QuebraLinha = "^M^J";
            this._Comandos.Beep = "^G";
            this._Comandos.QuebraPagina = "^L";

            this._Comandos.AtivaItalico = "";
            this._Comandos.DesativaItalico = "";
            this._Comandos.AtivaSublinhado = "^[-1";
            this._Comandos.DesativaSublinhado = "^[-0";
            this._Comandos.AtivaNegrito = "^[E1";
            this._Comandos.DesativaNegrito = "^[E0";
            this._Comandos.AtivaInversao = "";
            this._Comandos.DesativaInversao = "";

            this._Comandos.Fonte_TamanoNormal = "^[M0";
            this._Comandos.Fonte_TamanhoPequeno = "^[M1";

            this._Comandos.AlinharCentro = "^[a1";
            this._Comandos.AlinharEsquerda = "^[a0";
            this._Comandos.FinalizarLinha = "0A";
        }

        /// <summary>
        /// Same flow as the Datecs routine but without the bar width and height settings. The type
        /// is checked before anything is written, so an unsupported type, including CODE128Auto,
        /// returns false with nothing sent.
        /// </summary>
        private bool PrintBarCode_LUKAN(ENN_TipoCodigoBarras TipoCodigoBarras, string CodigoBarras, ENN_CodigoBarras_PosicaoHRI posicaoHRI, ref string mensagemErro)
        {
            //codigo de barras
            string HRIPosition = "";
            byte tipoCodigoBarrasByte = 0x41;

            #region TIPO CODIGO DE BARRAS
            switch (TipoCodigoBarras)
            {
                case ENN_TipoCodigoBarras.UPCA:
                    tipoCodigoBarrasByte = 0x41;
                    break;
                case ENN_TipoCodigoBarras.UPCE:
                    tipoCodigoBarrasByte = 0x42;
                    break;
                case ENN_TipoCodigoBarras.EAN8:
                    tipoCodigoBarrasByte = 0x44;
                    break;
                case ENN_TipoCodigoBarras.EAN13:
                    tipoCodigoBarrasByte = 0x43;
                    break;
                case ENN_TipoCodigoBarras.ITF:
                    tipoCodigoBarrasByte = 0x46;
                    break;
                case ENN_TipoCodigoBarras.CODBAR:
                    tipoCodigoBarrasByte = 0x47;
                    break;
                case ENN_TipoCodigoBarras.CODE39:
                    tipoCodigoBarrasByte = 0x45;
                    break;
                case ENN_TipoCodigoBarras.CODE93:
                    tipoCodigoBarrasByte = 0x48;
                    break;
                case ENN_TipoCodigoBarras.CODE128:
                    tipoCodigoBarrasByte = 0x49;
                    break;
                case ENN_TipoCodigoBarras.CODE128Auto:
                default:
                    mensagemErro = "Tipo de código de barras não suportado.";
                    return false;
            }
            #endregion

            if (!this.EscreverASCII("^]f0", ref mensagemErro))
                return false;

            if (!this.AtivarAlinhamentoCentralizado(ref mensagemErro))
                return false;

            #region POSIÇÃO HRI
            switch (posicaoHRI)
            {
                case ENN_CodigoBarras_PosicaoHRI.NaoImprime:
                    HRIPosition = "0";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Acima:
                    HRIPosition = "1";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Abaixo:
                    HRIPosition = "2";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.AcimaEEmbaixo:
                    HRIPosition = "3";
                    break;
            }
            if (!this.EscreverASCII("^]H" + HRIPosition, ref mensagemErro))
                return false;
            #endregion


            if (!this.EscreverASCII("^]k", ref mensagemErro))
                return false;

            if (!this.Escrever(tipoCodigoBarrasByte, ref mensagemErro))
                return false;

            if (!this.Escrever(Convert.ToByte(CodigoBarras.Length), ref mensagemErro))
                return false;

            if (!this.Escrever(CodigoBarras, ref mensagemErro))
                return false;

            if (!this.AtivarAlinhamentoEsquerda(ref mensagemErro))
                return false;

            return this.EscreverLinha(ref mensagemErro);
        }


        public bool PrintBarCodePDF417_LUKAN(ENN_TipoPDF417 Tipo, ENN_PDF417_ModoEncode ModoEncode, int ECCL, int Tamanho, string CodigoBarras, ref string mensagemErro)
        {
            mensagemErro = "O tipo de código de barras PDF417 não é suportado!";
            return false;
        }


        #endregion //LUKAN

        #region EPSON_ESCP

        /// <summary>
        /// Epson command set. Bold uses on and off commands without a numeric argument, and
        /// inversion is empty. When TamanhoPaginaPolegadas is between 1 and 22, a page-length
        /// command is appended to Inicializar.
        /// </summary>
        private void Init_Epson()
        {
            this._Comandos.CodificacaoPadrao = ENN_Codificacao.WESTERN_1252;
            this._Comandos.Inicializar = "^[@";
            this._Comandos.SetarCodificacao = GetComandoCodificacao();
            this._Comandos.QuebraLinha = "^M^J";
            this._Comandos.Beep = "^G";
            this._Comandos.QuebraPagina = "^L";

            this._Comandos.AtivaItalico = "^[4";
            this._Comandos.DesativaItalico = "^[5";
            this._Comandos.AtivaSublinhado = "^[-1";
            this._Comandos.DesativaSublinhado = "^[-0";
            this._Comandos.AtivaNegrito = "^[E";
            this._Comandos.DesativaNegrito = "^[F";
            this._Comandos.AtivaInversao = "";
            this._Comandos.DesativaInversao = "";
            this._Comandos.Fonte_TamanoNormal = "^[P";
            this._Comandos.Fonte_TamanhoPequeno = "^O";

            this._Comandos.AlinharCentro = "^[a1";
            this._Comandos.AlinharEsquerda = "^[a0";
            this._Comandos.FinalizarLinha = "0A";   

            // Example with 11 inches: 11 + 64 gives 'K', so "^K" is appended, and EscreverASCII
            // turns it back into byte 11. The upper limit keeps the character between 'A' and 'V'.
            if (this._Comandos.TamanhoPaginaPolegadas > 0 && this._Comandos.TamanhoPaginaPolegadas <= 22)
                this._Comandos.Inicializar += "^[C^@^" + Convert.ToChar(this._Comandos.TamanhoPaginaPolegadas + 64); //SET PAGE LENGTH IN INCHES
        }

        private bool PrintBarCode_Epson(ENN_TipoCodigoBarras TipoCodigoBarras, string CodigoBarras, ENN_CodigoBarras_PosicaoHRI PosicaoHRI, ref string mensagemErro)
        {
            mensagemErro = "Tipo de código de barras não suportado.";
            return false;
        }

        public bool PrintBarCodePDF417_Epson(ENN_TipoPDF417 Tipo, ENN_PDF417_ModoEncode ModoEncode, int ECCL, int Tamanho, string CodigoBarras, ref string mensagemErro)
        {
            mensagemErro = "Tipo de código de barras não suportado.";
            return false;
        }

        #endregion //EPSON_ESCP

        #region ZEBRA_EPL

        /// <summary>
        /// Zebra EPL setup. Inicializar becomes a block of newline-terminated EPL lines built by
        /// the helper methods below. Every other command field is empty, so the generic style,
        /// break and beep calls write nothing. The block contains no '^', so EscreverASCII sends it
        /// character for character.
        /// </summary>
        private void Init_Zebra()
        {          
            this._Comandos.CodificacaoPadrao = ENN_Codificacao.WESTERN_1252;
            this._posicaoVertical = 100;
            // Built from the helpers in this order. The image-buffer clear line appears at both
            // ends of the block.
            this._Comandos.Inicializar = this.LanguageEPL() + this.JournalMode() +
                                         this.ClearImageBuffer() +
                                         this.CharacterSet("A", "001") +
                                         this.Width(620) +
                                         this.Speed(2) + 
                                         this.Density(10) +
                                         this.PrindDirection("T") +
                                         this.ReferencePoint(0, 0) +
                                         this.ClearImageBuffer();

            this._Comandos.SetarCodificacao = "";
            this._Comandos.QuebraLinha = "";
            this._Comandos.Beep = "";
            this._Comandos.QuebraPagina = "";

            this._Comandos.AtivaItalico = "";
            this._Comandos.DesativaItalico = "";
            this._Comandos.AtivaSublinhado = "";
            this._Comandos.DesativaSublinhado = "";
            this._Comandos.AtivaNegrito = "";
            this._Comandos.DesativaNegrito = "";
            this._Comandos.AtivaInversao = "";
            this._Comandos.DesativaInversao = "";
            this._Comandos.Fonte_TamanoNormal = "";
            this._Comandos.Fonte_TamanhoPequeno = "";

            this._Comandos.AlinharCentro = "";
            this._Comandos.AlinharEsquerda = "";
            this._Comandos.FinalizarLinha = "";

        }

        /// <summary>
        /// Affects only text fields written after this call. Nothing is sent to the output.
        /// </summary>
        private bool ConfigurarFontePequenaZebraEPL()
        {
            this._tamanhoFonte = 3; //ATIVA FONTE PEQUENA
            return true;
        }

        private bool ConfigurarFonteNormalZebraEPL()
        {
            this._tamanhoFonte = 4; //ATIVA FONTE NORMAL
            return true;
        }

        /// <summary>
        /// Returns a setvar line ending in a newline. Together with JournalMode's line, it comes
        /// first in the Inicializar block.
        /// </summary>
        public string LanguageEPL()
        {
            return "! U1 setvar \"device.languages\" \"EPL\"" + "\n";
        }

        public string JournalMode()
        {
            return "! U1 setvar \"media.type\" \"journal\"" + "\n";
        }

        private string ClearImageBuffer()
        {
            return "N" + "\n";
        }

        public string CharacterSet(string codPage, string countryCode)
        {
            string internalCharacterSet = "8";
            string _codPage = codPage;
            string _countryCode = countryCode;

            return "I" + internalCharacterSet + "," + _codPage + "," + _countryCode + "\n";
        }

        /// <summary>
        /// Each of these helpers returns one command letter followed by its argument and a newline.
        /// For example, Width(620) gives q620 and Speed(2) gives S2.
        /// </summary>
        private string Width(int width)
        {
            int _width = width;
            return "q" + _width + "\n";
        }

        public string Speed(int speed)
        {
            return "S" + speed + "\n";
        }

        public string Density(int density)
        {
            int _density = density;
            return "D" + _density + "\n";
        }

        public string PrindDirection(string orientation)
        {
            string _orientation = orientation;
            return "Z" + _orientation + "\n";
        }

        /// <summary>
        /// Joins both coordinates with a comma. For example, ReferencePoint(0, 0) gives R0,0 and a
        /// newline.
        /// </summary>
        public string ReferencePoint(int x, int y)
        {
            int _x = x;
            int _y = y;
            return "R" + _x + "," + _y + "\n";
        }

        /// <summary>
        /// Formats one EPL text line. It starts with A, followed by comma-separated x, y, rotation,
        /// font, horizontal and vertical expansion, and R or N for the inverter flag. The text
        /// comes last in double quotes. The text is inserted unchanged, so a quote inside it lands
        /// in the field as it is.
        /// </summary>
        private string Zebra_ASCII_Text(int x,int y, int rotacao, int tamanho, int expandHorizal, int expandVertical, bool inverter, string texto)
        {

            int _x = x;
            int _y = y;
            int _rotacao = rotacao;
            int _tamanho = tamanho;
            int _expandHorizal = expandHorizal;
            int _expandVertical = expandVertical;
            string _inverter = (inverter)? "R" : "N";
            string _texto = texto;
            return "A" + _x + "," + _y + "," + _rotacao + "," + _tamanho + "," + _expandHorizal + "," + _expandVertical + "," + _inverter + ",\"" + _texto + "\"" + "\n";
        }

        /// <summary>
        /// Closing line that Fechar appends for Zebra EPL before the file is closed.
        /// </summary>
        private string Zebra_Final_Arquivo()
        {
            return "P1" + "\n";
        }

        #endregion //ZEBRA_EPL

        #region LEOPARDO_A7

        /// <summary>
        /// Same command strings as Datecs, except that italic is empty.
        /// </summary>
        private void Init_LEOPARDO_A7()
        {
            this._Comandos.CodificacaoPadrao = ENN_Codificacao.WESTERN_1252;
            this._Comandos.Inicializar = "^[@";
            this._Comandos.SetarCodificacao = GetComandoCodificacao();
            this._Comandos.QuebraLinha = "^M^J";
            this._Comandos.Beep = "^G";
            this._Comandos.QuebraPagina = "^L";

            this._Comandos.AtivaItalico = "";
            this._Comandos.DesativaItalico = "";
            this._Comandos.AtivaSublinhado = "^[-1";
            this._Comandos.DesativaSublinhado = "^[-0";
            this._Comandos.AtivaNegrito = "^[E1";
            this._Comandos.DesativaNegrito = "^[E0";
            this._Comandos.AtivaInversao = "^]B1";
            this._Comandos.DesativaInversao = "^]B0";
            this._Comandos.Fonte_TamanoNormal = "^[!^@";
            this._Comandos.Fonte_TamanhoPequeno = "^[!^A";

            this._Comandos.AlinharCentro = "^[a1";
            this._Comandos.AlinharEsquerda = "^[a0";
            this._Comandos.FinalizarLinha = "0A";
        }

        /// <summary>
        /// Same as the Lukhan routine, except that no centering command is sent before the barcode.
        /// Left alignment is still set afterwards.
        /// </summary>
        private bool PrintBarCode_LEOPARDO_A7(ENN_TipoCodigoBarras TipoCodigoBarras, string CodigoBarras, ENN_CodigoBarras_PosicaoHRI PosicaoHRI, ref string mensagemErro)
        {
            //codigo de barras
            string HRIPosition = "";
            byte tipoCodigoBarrasByte = 0x41;

            #region TIPO CODIGO DE BARRAS
            switch (TipoCodigoBarras)
            {
                case ENN_TipoCodigoBarras.UPCA:
                    tipoCodigoBarrasByte = 0x41;
                    break;
                case ENN_TipoCodigoBarras.UPCE:
                    tipoCodigoBarrasByte = 0x42;
                    break;
                case ENN_TipoCodigoBarras.EAN8:
                    tipoCodigoBarrasByte = 0x44;
                    break;
                case ENN_TipoCodigoBarras.EAN13:
                    tipoCodigoBarrasByte = 0x43;
                    break;
                case ENN_TipoCodigoBarras.ITF:
                    tipoCodigoBarrasByte = 0x46;
                    break;
                case ENN_TipoCodigoBarras.CODBAR:
                    tipoCodigoBarrasByte = 0x47;
                    break;
                case ENN_TipoCodigoBarras.CODE39:
                    tipoCodigoBarrasByte = 0x45;
                    break;
                case ENN_TipoCodigoBarras.CODE93:
                    tipoCodigoBarrasByte = 0x48;
                    break;
                case ENN_TipoCodigoBarras.CODE128:
                    tipoCodigoBarrasByte = 0x49;
                    break;
                case ENN_TipoCodigoBarras.CODE128Auto:
                default:
                    mensagemErro = "Tipo de código de barras não suportado.";
                    return false;
            }
            #endregion


                // Selects the HRI font. The data is sent only with the barcode command below.
                if (!this.EscreverASCII("^]f0", ref mensagemErro))
                    return false;

            switch (PosicaoHRI)
            {
                case ENN_CodigoBarras_PosicaoHRI.NaoImprime:
                    HRIPosition = "0";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Acima:
                    HRIPosition = "1";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.Abaixo:
                    HRIPosition = "2";
                    break;
                case ENN_CodigoBarras_PosicaoHRI.AcimaEEmbaixo:
                    HRIPosition = "3";
                    break;
            }
            if (!this.EscreverASCII("^]H" + HRIPosition, ref mensagemErro))
                return false;


            if (!this.EscreverASCII("^]k", ref mensagemErro))
                return false;

            if (!this.Escrever(tipoCodigoBarrasByte, ref mensagemErro))
                return false;

            if (!this.Escrever(Convert.ToByte(CodigoBarras.Length), ref mensagemErro))
                return false;

            if (!this.Escrever(CodigoBarras, ref mensagemErro))
                return false;

            if (!this.AtivarAlinhamentoEsquerda(ref mensagemErro))
                return false;

            
            return this.EscreverLinha(ref mensagemErro);
        }


        public bool PrintBarCodePDF417_LEOPARDO_A7(ENN_TipoPDF417 Tipo, ENN_PDF417_ModoEncode ModoEncode, int ECCL, int Tamanho, string CodigoBarras, ref string mensagemErro)
        {
            mensagemErro = "O tipo de código de barras PDF417 não é suportado!";
            return false;
        }


        #endregion //LEOPARDO_A7

        /// <summary>
        /// Closes the writer first, then the stream. It is reached only through Fechar while the
        /// job is open.
        /// </summary>
        private void CloseCustomFile()
        {
            this._BW_Stream.Close();
            this._StreamArquivo.Close();
        }


        /// <summary>
        /// Closes the job if Finalizar was not called. Through Fechar, this also appends the
        /// closing line for Zebra EPL.
        /// </summary>
        ~MDN_EscPosPrinter()
        {
            if (this._Aberto)
                this.Fechar();
        }
    }


}
