/*
 * Lists the files that can be attached and lets the user add more, by picking a file, taking a
 * photo, recording a video or recording audio. From each listed file's context menu the user can
 * return its path to the caller, open it in a viewer, or delete it. Each launched activity reports
 * back through OnActivityResult. That method tags the returned intent with its request code and
 * hands it to AST_ProcessaRetornoAtividades. For a picked file, that task copies it into the
 * images folder and the media folder. For a capture, it fills a naming dialog, and pressing OK
 * runs AST_SalvarImagemVideoSom to write the capture under the typed name. Both tasks report
 * progress as ProgressoAssync messages and refresh the list on success, sharing state through the
 * dialogo, conteudoDialogo, _resultIntent, path and _file fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Modelo;
using Android.Net;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Locked to portrait. Orientation and screen-size changes are declared as handled, so those
    /// changes alone do not recreate the activity and drop the pending dialog.
    /// </summary>
    [Activity(Label = "Manutenção de Anexos", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_ManterAudioVideo : ACN_Base
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the extras of the last result intent,
        /// so OnRestoreInstanceState can rebuild and reprocess it.
        /// </summary>
        protected const String SAVED_INSTANCE_KEY = "com.landix.nucleog2.visao.ACN_ManterAudioVideo.SAVED_INSTANCE_KEY";
        /// <summary>
        /// Extra that OnActivityResult adds to each result intent, holding its request code.
        /// ProcessaRetornoAtividades reads it back to decide how to treat the result.
        /// </summary>
        protected const String EXTRA_TIPO_INTENT = "com.landix.nucleog2.visao.ACN_ManterAudioVideo.EXTRA_TIPO_INTENT";
        /// <summary>
        /// Bundle key for the result intent's data URI, which is saved apart from the extras
        /// bundle.
        /// </summary>
        protected const String EXTRA_URI = "com.landix.nucleog2.visao.ACN_ManterAudioVideo.EXTRA_URI";

        /// <summary>
        /// Keys that callers of this activity read from the intent passed to SetResult by Anexar.
        /// </summary>
        public static class Extras
        {
            public const String CaminhoAnexo = "com.landix.nucleog2.visao.ACN_ManterAudioVideo.ExtraCaminhoAnexo";
        }

        #region EnumEtructs
        /// <summary>
        /// Utilizado para definir o tipo de retorno da cámada
        /// de uma activity.
        /// </summary>
        public enum ENN_TipoAberturaActivity
        {
            /// <summary>
            /// Each value is both the request code passed to StartActivityForResult and the int
            /// stored under EXTRA_TIPO_INTENT. Invalido is the default returned when that extra is
            /// missing, and ProcessaRetornoAtividades skips it.
            /// </summary>
            Invalido = -1, NavegadorArquivos = 111254, Audio = 222254, Video = 333254, Foto = 4444254
        }

        /// <summary>
        /// Item ids for the file context menu; OnContextItemSelected casts the selected id back to
        /// this enum.
        /// </summary>
        private enum ENN_OpcoesArquivo
        {
            Anexar = 12345,
            Visualizar = 23456,
            Excluir = 34567
        }

        /// <summary>
        /// Message sent from a task's background work through PublishProgress to OnProgressUpdate.
        /// FormaExibicaoMensagem selects a toast, a dialog, or dismissing a dialog; Nenhum is
        /// ignored.
        /// </summary>
        public class ProgressoAssync
        {
            public enum ENN_FormaExibicao { Nenhum, Toast, Dialogo, FecharDialogo }
            /// <summary>
            /// Only consulted when the form is Dialogo. Sucesso and Informacao both show an alert,
            /// Falha shows an error dialog, and Nenhum shows nothing.
            /// </summary>
            public enum ENN_TipoMensagem { Nenhum, Sucesso, Falha, Informacao }

            /// <summary>
            /// The parameterless base constructor runs first and sets the defaults; this
            /// constructor then replaces the message, form and duration.
            /// </summary>
            public class ProgressoAssync_Toast : ProgressoAssync
            {
                public ProgressoAssync_Toast(String mensagem, ToastLength duracaoMensagem)
                {
                    this.mensagem = mensagem;
                    this.FormaExibicaoMensagem = ENN_FormaExibicao.Toast;
                    this.duracaoMensagem = duracaoMensagem;
                }
            }

            /// <summary>
            /// The toast duration keeps the base default of Short, which is unused for dialogs.
            /// </summary>
            public class ProgressoAssync_Dialogo : ProgressoAssync
            {
                public ProgressoAssync_Dialogo(String mensagem, ENN_TipoMensagem tipoMensagemExibir)
                {
                    this.tipoMensagemExibir = tipoMensagemExibir;
                    this.mensagem = mensagem;
                    this.FormaExibicaoMensagem = ENN_FormaExibicao.Dialogo;
                }
            }

            /// <summary>
            /// Carries only the dialog to dismiss; the message stays empty.
            /// </summary>
            public class ProgressoAssync_FecharDialogo : ProgressoAssync
            {
                public ProgressoAssync_FecharDialogo(Android.App.Dialog dialogoParaFechar)
                {
                    this.dialogoParaFechar = dialogoParaFechar;
                    this.FormaExibicaoMensagem = ENN_FormaExibicao.FecharDialogo;
                }
            }


            private String mensagem;
            public String Mensagem
            {
                get { return mensagem; }
                set { mensagem = value; }
            }

            private ENN_FormaExibicao formaExibicaoMensagem;
            public ENN_FormaExibicao FormaExibicaoMensagem
            {
                get { return formaExibicaoMensagem; }
                set { formaExibicaoMensagem = value; }
            }

            /// <summary>
            /// Utilizada quando se deseja exibir mensagens em Dialogos. Essa variável é utilizada para controlar que tipo de Dialog será exibido
            /// </summary>
            private ENN_TipoMensagem tipoMensagemExibir;
            /// <summary>
            /// Read by OnProgressUpdate only when FormaExibicaoMensagem is Dialogo.
            /// </summary>
            public ENN_TipoMensagem TipoMensagemExibir
            {
                get { return tipoMensagemExibir; }
                set { tipoMensagemExibir = value; }
            }

            private ToastLength duracaoMensagem;
            /// <summary>
            /// Read only for the Toast form.
            /// </summary>
            public ToastLength DuracaoMensagem
            {
                get { return duracaoMensagem; }
                set { duracaoMensagem = value; }
            }

            private Android.App.Dialog dialogoParaFechar;
            /// <summary>
            /// Must be set whenever the form is FecharDialogo, because OnProgressUpdate calls
            /// Dismiss on it directly.
            /// </summary>
            public Dialog DialogoParaFechar
            {
                get { return dialogoParaFechar; }
                set { dialogoParaFechar = value; }
            }

            /// <summary>
            /// Every constructor leaves display form and message type at Nenhum unless given. Only
            /// the five-argument constructor lets the toast duration differ from Short.
            /// </summary>
            public ProgressoAssync()
            {
                mensagem = "";
                formaExibicaoMensagem = ENN_FormaExibicao.Nenhum;
                tipoMensagemExibir = ENN_TipoMensagem.Nenhum;
                duracaoMensagem = ToastLength.Short;
            }

            public ProgressoAssync(String mensagem)
            {
                this.mensagem = mensagem;
                formaExibicaoMensagem = ENN_FormaExibicao.Nenhum;
                tipoMensagemExibir = ENN_TipoMensagem.Nenhum;
                duracaoMensagem = ToastLength.Short;

            }

            public ProgressoAssync(String mensagem, ENN_FormaExibicao tipoExibicaoMensagem)
            {
                this.mensagem = mensagem;
                formaExibicaoMensagem = tipoExibicaoMensagem;
                tipoMensagemExibir = ENN_TipoMensagem.Nenhum;
                duracaoMensagem = ToastLength.Short;
            }

            public ProgressoAssync(String mensagem, ENN_FormaExibicao tipoExibicaoMensagem, ENN_TipoMensagem tipoMensagemExibir)
            {
                this.mensagem = mensagem;
                formaExibicaoMensagem = tipoExibicaoMensagem;
                this.tipoMensagemExibir = tipoMensagemExibir;
                duracaoMensagem = ToastLength.Short;
            }

            public ProgressoAssync(String mensagem, ENN_FormaExibicao tipoExibicaoMensagem, ENN_TipoMensagem tipoMensagemExibir, ToastLength duracaoMensagem)
            {
                this.mensagem = mensagem;
                formaExibicaoMensagem = tipoExibicaoMensagem;
                this.tipoMensagemExibir = tipoMensagemExibir;
                this.duracaoMensagem = duracaoMensagem;
            }
        }

        /// <summary>
        /// Processes one returned intent for the source type given at construction. path is the
        /// file picker's chosen path, or the camera's output file when the camera returned no
        /// intent.
        /// </summary>
        public class AST_ProcessaRetornoAtividades : Ldx_AsyncTask<Intent, ProgressoAssync, Boolean>
        {
            private ACN_ManterAudioVideo contexto;
            private String path;
            private ENN_TipoAberturaActivity tiporetornoTratar;
            /// <summary>
            /// Set from the first Execute argument. It is read later on the UI thread by the dialog
            /// builder and by the OK handler, which hands it to the save task.
            /// </summary>
            private Intent dadosRetornoAtividade;

            /// <summary>
            /// The intent is not passed here but to Execute, and arrives as the first element of
            /// RunInBackground's params.
            /// </summary>
            public AST_ProcessaRetornoAtividades(ACN_ManterAudioVideo contexto, ENN_TipoAberturaActivity tiporetornoTratar, String path)
            {
                this.contexto = contexto;
                this.tiporetornoTratar = tiporetornoTratar;
                this.path = path;
            }

            /// <summary>
            /// Turns each published ProgressoAssync into its UI action. A Dialogo message with type
            /// Nenhum falls through both inner cases and shows nothing.
            /// </summary>
            protected override void OnProgressUpdate(ProgressoAssync valor)
            {
                switch (valor.FormaExibicaoMensagem)
                {
                    case ProgressoAssync.ENN_FormaExibicao.Dialogo:
                        switch (valor.TipoMensagemExibir)
                        {
                            case ProgressoAssync.ENN_TipoMensagem.Sucesso:
                            case ProgressoAssync.ENN_TipoMensagem.Informacao:
                                contexto.ExibeDialogAlerta(valor.Mensagem, true);
                                break;

                            case ProgressoAssync.ENN_TipoMensagem.Falha:
                                contexto.ExibeDialogErro(valor.Mensagem, false);
                                break;
                        }
                        break;

                    case ProgressoAssync.ENN_FormaExibicao.Toast:
                        contexto.ShowToast(valor.Mensagem, valor.DuracaoMensagem);
                        break;

                    case ProgressoAssync.ENN_FormaExibicao.FecharDialogo:
                        valor.DialogoParaFechar.Dismiss();
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// The media cases always return true even when processaRetornoAudioImagemVideo gave
            /// up, so OnPostExecute shows the dialog anyway. That method builds the dialog's views,
            /// so it is queued to the UI thread, where it runs ahead of OnPostExecute.
            /// </summary>
            protected override Boolean RunInBackground(params Intent[] parametros)
            {
                // Only the first element is used. For the camera-file case OnActivityResult passes
                // new Intent[1], so this is null, and ProcessaRetornoNavegadorArquivos allows that
                // when path is non-empty.
                dadosRetornoAtividade = parametros[0];

                switch (tiporetornoTratar)
                {
                    case ENN_TipoAberturaActivity.NavegadorArquivos:
                        return ProcessaRetornoNavegadorArquivos();

                    case ENN_TipoAberturaActivity.Audio:
                    case ENN_TipoAberturaActivity.Video:
                    case ENN_TipoAberturaActivity.Foto:
                        contexto.RunOnUiThread(() => processaRetornoAudioImagemVideo());
                        return true;

                    // Invalido or any value not listed returns false, and OnPostExecute then does
                    // nothing.
                    default:
                        return false;
                }
            }

            /// <summary>
            /// A picked-file copy refreshes the list only when it succeeded. For captures, the
            /// naming dialog is shown. Any other type is ignored.
            /// </summary>
            protected override void OnPostExecute(Boolean resultado)
            {
                switch (tiporetornoTratar)
                {
                    case ENN_TipoAberturaActivity.NavegadorArquivos:
                        if (resultado)
                        {
                            contexto.ExibeListaArquivos();
                        }
                        break;

                    case ENN_TipoAberturaActivity.Audio:
                    case ENN_TipoAberturaActivity.Video:
                    case ENN_TipoAberturaActivity.Foto:
                        if (resultado)
                        {
                            contexto.dialogo.Show();
                        }
                        break;
                }
            }

            /// <summary>
            /// Copies the picked file first into the images folder, then into the media folder, and
            /// returns true only when the media-folder copy succeeds. Each failure is reported as a
            /// toast.
            /// </summary>
            private Boolean ProcessaRetornoNavegadorArquivos()
            {
                // Stops only when there is neither usable intent data nor a path. Otherwise path
                // is the source even if the intent carries a Data URI. In the camera null-intent
                // case, the intent is null and path is _file.Path, so processing goes on.
                if ((dadosRetornoAtividade == null) || (dadosRetornoAtividade.Data == null))
                {
                    if (path == "")
                    {
                        return false;
                    }
                }

                FileInfo arquivoOrigem = new FileInfo(path);
                String mensagemErro = "";

                //Verifica se o arquivo origem existe
                if (!arquivoOrigem.Exists)
                {
                    mensagemErro = "O Arquivo selecionado (" + arquivoOrigem.FullName + ") não existe!";
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast(mensagemErro, ToastLength.Short));
                    return false;
                }

                //Verifica se o arquivo destino ainda não existe, caso não exista, copia o arquivo
                FileInfo arquivoDestinoImagens = new FileInfo(MDN_Diretorios.DirArquivosImagens + arquivoOrigem.Name);
                // An existing same-named file in the images folder is kept rather than
                // overwritten, and the flow goes on to the media folder.
                if (!arquivoDestinoImagens.Exists)
                {
                    if (!CopiarArquivo(arquivoOrigem, arquivoDestinoImagens, ref mensagemErro))
                    {
                        PublishProgress(new ProgressoAssync.ProgressoAssync_Toast(mensagemErro, ToastLength.Long));
                        return false;
                    }
                }

                FileInfo arquivoDestino = new FileInfo(MDN_Diretorios.DirMidia_AudioVideo + arquivoOrigem.Name);
                // A name clash in the media folder aborts here, even though the images-folder copy
                // above may already have been made; that copy is left in place.
                if (arquivoDestino.Exists)
                {
                    mensagemErro = "Não será possível copiar o arquivo.\nJá existe um arquivo com esse nome no diretório!";
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast(mensagemErro, ToastLength.Short));
                    return false;
                }

                PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Iniciada cópia do arquivo!", ToastLength.Short));

                // Reset because CopiarArquivo writes the message only on failure, and a leftover
                // text would otherwise be reported.
                mensagemErro = "";
                if (!CopiarArquivo(arquivoOrigem, arquivoDestino, ref mensagemErro))
                {
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast(mensagemErro, ToastLength.Long));
                    return false;
                }

                // Returning true makes OnPostExecute rebuild the file list.
                PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Arquivo copiado com sucesso", ToastLength.Short));
                return true;
            }

            /// <summary>
            /// Header text for the naming dialog. NavegadorArquivos and Invalido both fall to the
            /// generic "Arquivo".
            /// </summary>
            private String ObtemDescricaoTipoArquivo()
            {
                String descricaoTipoArquivo = "";
                switch (tiporetornoTratar)
                {
                    case ENN_TipoAberturaActivity.Audio:
                        descricaoTipoArquivo = "Áudio";
                        break;

                    case ENN_TipoAberturaActivity.Foto:
                        descricaoTipoArquivo = "Imagem";
                        break;

                    case ENN_TipoAberturaActivity.Video:
                        descricaoTipoArquivo = "Vídeo";
                        break;

                    default:
                        descricaoTipoArquivo = "Arquivo";
                        break;
                }

                return descricaoTipoArquivo;
            }

            /// <summary>
            /// Applies the header/footer background drawable and a white title color to the shared
            /// dialog.
            /// </summary>
            protected void AtribuiCoresDialogo()
            {
                contexto.dialogo.SetaDrawableFundoCabecalhoRodape(contexto.Resources.GetDrawable(Resource.Drawable.layout_ldx_shape_dialogo_cabecalho));
                contexto.dialogo.SetaCorTextoTitulo(contexto.Resources.GetColor(Android.Resource.Color.White));
            }

            /// <summary>
            /// Reconfigures the shared dialog on each capture result. conteudoDialogo is the single
            /// view inflated in OnCreate and reused, so its widgets keep earlier values unless
            /// reset.
            /// </summary>
            private void CriaDialogo()
            {
                contexto.dialogo.SetaCabecalho(ObtemDescricaoTipoArquivo());
                contexto.dialogo.CentralizarTextoTituloHorizontal();
                contexto.dialogo.SetaTamanhoTela(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                contexto.dialogo.SetContentView(contexto.conteudoDialogo);
            }

            /// <summary>
            /// Fills the naming dialog for a capture; it is run on the UI thread through
            /// RunOnUiThread. It returns false without touching the dialog when the returned intent
            /// or its extras are missing.
            /// </summary>
            private Boolean processaRetornoAudioImagemVideo()
            {
                if ((dadosRetornoAtividade == null) || (dadosRetornoAtividade.Extras == null))
                {
                    return false;
                }

                CriaDialogo();

                EditText edt_nomeArquivo = contexto.dialogo.ViewConteudo.FindViewById<EditText>(Resource.Id.edt_ACN_GerarArquivoAudioVideoImagem_NomeArquivo);
                // Limits the typed name to 25 characters; the extension is appended later, so a
                // saved name is at most 29 characters, for example 25 + ".3gp".
                edt_nomeArquivo.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(25) });
                // Cleared because the reused content view would otherwise still show the name
                // typed for an earlier capture.
                edt_nomeArquivo.Text = "";

                if (tiporetornoTratar.Equals(ENN_TipoAberturaActivity.Foto))
                {
                    Java.Lang.Object objImagem = dadosRetornoAtividade.Extras.Get("data");
                    // Only an object whose runtime type is exactly Bitmap is shown as a preview.
                    // Anything else, or no "data" extra, hides the image view.
                    if ((objImagem != null) && (objImagem.GetType() == typeof(Bitmap)))
                    {
                        contexto.dialogo.ViewConteudo.FindViewById<ImageView>(Resource.Id.iv_ACN_GerarArquivoAudioVideoImagem_ImagemCapturada).Visibility = ViewStates.Visible;
                        contexto.dialogo.ViewConteudo.FindViewById<ImageView>(Resource.Id.iv_ACN_GerarArquivoAudioVideoImagem_ImagemCapturada).SetImageBitmap((Bitmap)objImagem);
                    }
                    else
                    {
                        contexto.dialogo.ViewConteudo.FindViewById<ImageView>(Resource.Id.iv_ACN_GerarArquivoAudioVideoImagem_ImagemCapturada).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // Audio and video have no preview, so the image view is hidden.
                    contexto.dialogo.ViewConteudo.FindViewById<ImageView>(Resource.Id.iv_ACN_GerarArquivoAudioVideoImagem_ImagemCapturada).Visibility = ViewStates.Gone;
                }

                // OK starts the save; the dialog itself is closed by the save task only after the
                // name is accepted.
                contexto.dialogo.SetaBotaoPositivo("OK", SalvarArquivoNomeadoUsuario);
                return true;
            }

            private void SalvarArquivoNomeadoUsuario(Object sender, EventArgs e)
            {
                // A new save task is created per press, with the same result intent, so pressing
                // OK again after a rejected name retries with the edited text.
                new AST_SalvarImagemVideoSom(contexto, tiporetornoTratar).Execute(dadosRetornoAtividade);
            }

            /// <summary>
            /// Copia um arquivo
            /// </summary>
            /// <param name="arquivoOrigem">Arquivo que será copiado</param>
            /// <param name="arquivoDestino">Destino da cópia</param>
            protected internal static Boolean CopiarArquivo(FileInfo arquivoOrigem, FileInfo arquivoDestino, ref String mensagemErro)
            {
                Boolean result = false;

                //CALCULA O ESPAÇO DISPONIVEL NO VOLUME DE DESTINO
                StatFs statFs = new StatFs(arquivoDestino.DirectoryName);
                // Both StatFs values are ints, so they are widened before multiplying; a 32-bit
                // product would overflow once free space passes about 2 GB.
                long espacoDisponivel = (long)statFs.BlockSize * (long)statFs.AvailableBlocks;
                long tamanhoArquivo = arquivoOrigem.Length;
                long margemSeranca = 1024 * 1024;//1 MB

                //VERIFICA SE QUEM COPIADO NÃO EXCEDE O ESPAÇO DISPONIVEL
                if (espacoDisponivel - margemSeranca < tamanhoArquivo)
                {
                    long espacoInternoKB = (espacoDisponivel - margemSeranca) / 1024;
                    long tamanhoAnexoKB = tamanhoArquivo / 1024;
                    mensagemErro = "Espaço insuficiente na memória interna do dispositivo!\n" + "Espaço interno: " + espacoInternoKB + " KB" + "\n" + "Tamanho anexo: " + tamanhoAnexoKB + " KB";
                    result = false;
                }
                else
                {
                    //Realiza a cópia do arquivo
                    try
                    {
                        // CopyTo returns a FileInfo for the new file, and success is judged by
                        // whether that file exists.
                        arquivoDestino = arquivoOrigem.CopyTo(arquivoDestino.FullName);
                        result = arquivoDestino.Exists;
                    }
                    catch (System.Security.SecurityException)
                    {
                        mensagemErro = "Não foi possível copiar o arquivo. O usuário não tem permissão.";
                        result = false;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        mensagemErro = "Não foi possível copiar o arquivo. O usuário não tem permissão.";
                        result = false;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        mensagemErro = "Não foi possível copiar o arquivo. Diretório de destino não encontrado.";
                        result = false;
                    }
                    catch (PathTooLongException)
                    {
                        mensagemErro = "Não foi possível copiar o arquivo. Caminho de destino muito longo.";
                        result = false;
                    }
                    catch (NotSupportedException)
                    {
                        mensagemErro = "Não foi possível copiar o arquivo. Existem caracteres inválidos no nome do arquivo.";
                        result = false;
                    }
                }

                // Both callers check that the destination does not already exist before calling,
                // so this delete only removes what a failed attempt left behind, keeping later
                // name checks from seeing a partial file.
                if ((!result) && (arquivoDestino.Exists))
                {
                    arquivoDestino.Delete();
                }

                return result;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Writes a captured photo, video or recording into the media folder under the name typed
        /// in the naming dialog.
        /// </summary>
        public class AST_SalvarImagemVideoSom : Ldx_AsyncTask<Intent, ProgressoAssync, Boolean>
        {
            private ACN_ManterAudioVideo contexto;
            private ENN_TipoAberturaActivity tiporetornoTratar;
            private Intent dadosRetornoAtividade;

            public AST_SalvarImagemVideoSom(ACN_ManterAudioVideo contexto, ENN_TipoAberturaActivity tiporetornoTratar)
            {
                this.contexto = contexto;
                this.tiporetornoTratar = tiporetornoTratar;
            }

            /// <summary>
            /// Same mapping from ProgressoAssync to UI actions as in AST_ProcessaRetornoAtividades.
            /// </summary>
            protected override void OnProgressUpdate(ProgressoAssync valor)
            {
                switch (valor.FormaExibicaoMensagem)
                {
                    case ProgressoAssync.ENN_FormaExibicao.Dialogo:
                        switch (valor.TipoMensagemExibir)
                        {
                            case ProgressoAssync.ENN_TipoMensagem.Sucesso:
                            case ProgressoAssync.ENN_TipoMensagem.Informacao:
                                contexto.ExibeDialogAlerta(valor.Mensagem, true);
                                break;

                            case ProgressoAssync.ENN_TipoMensagem.Falha:
                                contexto.ExibeDialogErro(valor.Mensagem, false);
                                break;
                        }
                        break;

                    case ProgressoAssync.ENN_FormaExibicao.Toast:
                        contexto.ShowToast(valor.Mensagem, valor.DuracaoMensagem);
                        break;

                    case ProgressoAssync.ENN_FormaExibicao.FecharDialogo:
                        valor.DialogoParaFechar.Dismiss();
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Refreshes the list only after a file was written. On a rejected name the dialog
            /// stays open, since it is closed only after the checks pass.
            /// </summary>
            protected override void OnPostExecute(Boolean resultado)
            {
                if (resultado)
                {
                    contexto.ExibeListaArquivos();
                }
            }

            protected override Boolean RunInBackground(params Intent[] @params)
            {
                dadosRetornoAtividade = @params[0];

                return SalvarArquivo();
            }

            /// <summary>
            /// Reads the typed name from the shared dialog, appends the extension for the type,
            /// rejects empty or already-used names with a toast, then closes the dialog and writes
            /// the file.
            /// </summary>
            public Boolean SalvarArquivo()
            {
                String nomeArquivo = contexto.dialogo.ViewConteudo.FindViewById<EditText>(Resource.Id.edt_ACN_GerarArquivoAudioVideoImagem_NomeArquivo).Text;

                // Example: "reuniao" typed for a video becomes "reuniao.3gp" in
                // DirMidia_AudioVideo; for a photo it becomes "reuniao.png".
                if (nomeArquivo.Length > 0)
                {
                    switch (tiporetornoTratar)
                    {
                        case ENN_TipoAberturaActivity.Video:
                            nomeArquivo += ".3gp";
                            break;

                        case ENN_TipoAberturaActivity.Foto:
                            nomeArquivo += ".png";
                            break;

                        case ENN_TipoAberturaActivity.Audio:
                            nomeArquivo += ".mp3";
                            break;
                    }

                    FileInfo arquivoDestino = new FileInfo(MDN_Diretorios.DirMidia_AudioVideo + nomeArquivo);

                    if (arquivoDestino.Exists)
                    {
                        PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Esse nome já está sendo usado por outro arquivo!", ToastLength.Long));
                        return false;
                    }

                    // The dialog is closed only here, after validation, so an empty or duplicate
                    // name leaves it open for correction.
                    PublishProgress(new ProgressoAssync.ProgressoAssync_FecharDialogo(contexto.dialogo));

                    // Clearing the stored result means OnSaveInstanceState no longer saves it, so
                    // a recreated activity will not reprocess a capture that is already being
                    // saved.
                    contexto._resultIntent = null;

                    return GerarArquivo(arquivoDestino);
                }
                else
                {
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Digite um nome!", ToastLength.Short));
                }

                return false;
            }

            /// <summary>
            /// Audio and video are streamed from the intent's URI and then mirrored into the images
            /// folder, as imports are. Photos are compressed from the returned bitmap. Any other
            /// type returns false.
            /// </summary>
            private Boolean GerarArquivo(FileInfo arquivoDestino)
            {
                switch (tiporetornoTratar)
                {
                    case ENN_TipoAberturaActivity.Audio:
                    case ENN_TipoAberturaActivity.Video:
                        if (!GravarAudioOuVideo(arquivoDestino))
                        {
                            return false;
                        }

                        //Copia a gravação também para o diretório de imagens, como na importação
                        arquivoDestino.Refresh();
                        String mensagemErro = "";
                        FileInfo arquivoDestinoImagens = new FileInfo(MDN_Diretorios.DirArquivosImagens + arquivoDestino.Name);
                        // Copies only when no same-named file is in the images folder. If this
                        // copy fails, false is returned although the media-folder file has already
                        // been written.
                        if (!arquivoDestinoImagens.Exists && !AST_ProcessaRetornoAtividades.CopiarArquivo(arquivoDestino, arquivoDestinoImagens, ref mensagemErro))
                        {
                            PublishProgress(new ProgressoAssync.ProgressoAssync_Toast(mensagemErro, ToastLength.Long));
                            return false;
                        }
                        return true;

                    case ENN_TipoAberturaActivity.Foto:
                        return gravaFoto(arquivoDestino);
                }

                return false;
            }

            /// <summary>
            /// Opens the intent's Data URI through the content resolver and copies it into the
            /// destination in 1024-byte chunks. FileMode.Create replaces any file of that name.
            /// </summary>
            private Boolean GravarAudioOuVideo(FileInfo arquivoDestino)
            {
                Stream inputStream = null, outputStream = null;
                try
                {
                    inputStream = contexto.ContentResolver.OpenAssetFileDescriptor(dadosRetornoAtividade.Data, "r").CreateInputStream();

                    outputStream = new FileStream(arquivoDestino.FullName, FileMode.Create);

                    byte[] buffer = new byte[1024];
                    int len = 0;
                    int totalLen = 0;
                    // The loop ends when Read returns 0, which marks the end of the stream.
                    len = inputStream.Read(buffer, 0, 1024);
                    while (len > 0)
                    {
                        outputStream.Write(buffer, 0, len);
                        totalLen += len;
                        len = inputStream.Read(buffer, 0, 1024);
                    }

                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Arquivo gerado com sucesso.", ToastLength.Short));
                    return true;
                }
                catch (Exception e)
                {
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Não foi possível gerar o arquivo.\n" + e.Message, ToastLength.Short));
                    return false;
                }
                finally
                {
                    // Both streams are closed on every path, whichever of them was opened.
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                    if (outputStream != null)
                    {
                        outputStream.Close();
                    }
                }
            }

            /// <summary>
            /// Writes the bitmap from the "data" extra as PNG. For PNG the quality argument of 90
            /// has no effect, since the format is lossless.
            /// </summary>
            private Boolean gravaFoto(FileInfo arquivoDestino)
            {
                Bitmap foto = (Bitmap)dadosRetornoAtividade.Extras.Get("data");

                Stream outputStream = null;

                try
                {
                    // CreateNew throws if the file exists, which the general catch turns into a
                    // failure toast.
                    outputStream = new FileStream(arquivoDestino.FullName, FileMode.CreateNew);

                    if (foto.Compress(Bitmap.CompressFormat.Png, 90, outputStream))
                    {
                        PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Arquivo gerado com sucesso.", ToastLength.Short));
                        return true;
                    }
                    else
                    {
                        PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Não foi possível gerar o arquivo.", ToastLength.Short));
                        return false;
                    }
                }
                catch (Exception e)
                {
                    PublishProgress(new ProgressoAssync.ProgressoAssync_Toast("Não foi possível gerar o arquivo.\n" + e.Message, ToastLength.Short));
                    return false;
                }
                finally
                {
                    if (outputStream != null)
                    {
                        outputStream.Close();
                        outputStream.Dispose();
                    }
                }
            }
        }
        #endregion

        #region Classes
        /// <summary>
        /// Uses resource id 0 in the base constructor because GetView inflates its own row layout.
        /// </summary>
        private class ArquivosAdapter : ArrayAdapter<MDN_File>
        {
            private LayoutInflater _inflater = null;
            private ImageView _imageView;


            public ArquivosAdapter(Context context, List<MDN_File> arquivos) : base(context, 0, arquivos)
            {
                _inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;

                // A recycled row is reused as is; a new one is inflated only when none is given.
                if (view == null)
                {
                    view = _inflater.Inflate(Resource.Layout.adaptador_manter_audio_video, null);
                }

                MDN_File arquivo = GetItem(position);
                _imageView = (ImageView)view.FindViewById(Resource.Id.iv_Adaptador_ManterAudioVideoId);

                // Picks the row icon from the file type. Unknown types clear the icon so a
                // recycled row does not keep the previous file's icon.
                switch (arquivo.TipoArquivo.Tipo)
                {
                    case ENN_TipoFile.AUDIO:
                        _imageView.SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.alerta));
                        break;

                    case ENN_TipoFile.IMAGEM:
                        _imageView.SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.ic_alerta_imagem));
                        break;

                    case ENN_TipoFile.VIDEO:
                        _imageView.SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.ic_alerta_video));
                        break;

                    default:
                        _imageView.SetImageDrawable(null);
                        break;
                }

                TextView textView = (TextView)view.FindViewById(Resource.Id.txtNome);
                textView.Text = arquivo.Nome;

                return view;
            }
        }
        #endregion

        private ListView _lsv_itens;

        private Button _btn_procurar, _btn_foto, _btn_audio, _btn_video;
        private TextView _txv_listaVazia;
        /// <summary>
        /// Last result intent received, with the request-code tag added. It is kept so
        /// OnSaveInstanceState can store it, and it is cleared once a capture is being saved.
        /// </summary>
        private Intent _resultIntent;

        /// <summary>
        /// Created in IniciaActivity and shared by both tasks for naming captures.
        /// </summary>
        private ACN_Dialogo dialogo;
        /// <summary>
        /// Inflated once in OnCreate and set as the dialog content on each capture, so its widget
        /// state carries over between captures.
        /// </summary>
        private View conteudoDialogo;
        /// <summary>
        /// Output file handed to the camera, and read back in OnActivityResult when the camera
        /// returns no intent.
        /// </summary>
        private Java.IO.File _file;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Inflated before IniciaActivity so the content is ready before any result can reach
            // CriaDialogo.
            conteudoDialogo = LayoutInflater.Inflate(Resource.Layout.ACN_GerarArquivoAudioVideoImagem, null);

            IniciaActivity();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves only when there is a stored result with extras; those extras include the
            // request-code tag added in OnActivityResult, which restoring needs.
            if (_resultIntent != null && _resultIntent.Extras != null)
            {
                outState.PutBundle(SAVED_INSTANCE_KEY, _resultIntent.Extras);
                if (_resultIntent.Data != null)
                {
                    // The data URI is not part of the extras bundle, so it is stored under its own
                    // key.
                    outState.PutParcelable(EXTRA_URI, _resultIntent.Data);
                }
            }
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            // GetBundle returns null when nothing was saved, and in that case nothing is
            // reprocessed.
            var retorno = savedInstanceState.GetBundle(SAVED_INSTANCE_KEY);

            if (retorno != null)
            {
                _resultIntent = new Intent();
                _resultIntent.PutExtras(retorno);
                var uri = (Android.Net.Uri)savedInstanceState.GetParcelable(EXTRA_URI);
                if (uri != null)
                {
                    _resultIntent.SetData(uri);
                }

                // Reprocessing a restored result reopens the naming dialog for a capture, or
                // repeats the copy for a picked file.
                ProcessaRetornoAtividades(_resultIntent);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent retorno)
        {
            if (retorno != null)
            {
                // The request code is attached to the intent itself so later processing, including
                // after a restore, knows its source. This happens for any result code, so a
                // cancelled result with an intent is still stored.
                retorno.PutExtra(EXTRA_TIPO_INTENT, requestCode);
                _resultIntent = retorno;
            }

            if (resultCode == Result.Ok)
            {
                if (retorno != null)
                {
                    // GetStringExtra returns null when the extra is absent, as it is for camera
                    // and recorder results; only the picked-file branch reads path.
                    path = retorno.GetStringExtra("com.landix.flex.ACN_SelecionarArquivo.INTENT_S_PATH_ARQUIVO");
                    ProcessaRetornoAtividades(retorno);

                }
                else if (requestCode == (Int32)ENN_TipoAberturaActivity.Foto)
                {
                    // With a null intent the photo result is the file written to _file, and it
                    // goes through the file-browser copy using that file's path. AbreCameraFoto
                    // set _file before starting the camera.
                    new AST_ProcessaRetornoAtividades(this, ENN_TipoAberturaActivity.NavegadorArquivos, _file.Path).Execute(new Intent[1]);
                }
            }
            else if (requestCode == (Int32)ENN_TipoAberturaActivity.Audio)
            {
                // When the recorder does not return OK, the user may instead pick the recording
                // through the file browser.
                Ldx_AlertDialog.Confirmar("Deseja selecionar o arquivo com o áudio gravado?", this, (b, c) => { AbreNavegadorArquivos(); }, null, false);
            }
        }

        /// <summary>
        /// Builds the three-item menu for the long-pressed row, titled with that file's name taken
        /// from the adapter at the row position.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;
            MDN_File arquivoSelecionado = ((ArquivosAdapter)_lsv_itens.Adapter).GetItem(info.Position);

            menu.Add(Menu.None, (Int32)ENN_OpcoesArquivo.Anexar, 1, "Anexar");
            menu.Add(Menu.None, (Int32)ENN_OpcoesArquivo.Visualizar, 2, "Visualizar");
            menu.Add(Menu.None, (Int32)ENN_OpcoesArquivo.Excluir, 3, "Excluir");
            menu.SetHeaderTitle(arquivoSelecionado.Nome);

            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        /// <summary>
        /// Looks up the file at the pressed row and dispatches on the item id set in
        /// OnCreateContextMenu.
        /// </summary>
        public override Boolean OnContextItemSelected(IMenuItem item)
        {
            AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            MDN_File arquivoSelecionado = ((ArquivosAdapter)_lsv_itens.Adapter).GetItem(info.Position);

            ///* Vendo qual opção foi selecionada para realizar o procedimento */
            switch ((ENN_OpcoesArquivo)item.ItemId)
            {
                case ENN_OpcoesArquivo.Anexar:
                    Anexar(arquivoSelecionado);
                    break;

                case ENN_OpcoesArquivo.Visualizar:
                    Visualizar(arquivoSelecionado);
                    break;

                case ENN_OpcoesArquivo.Excluir:
                    Excluir(arquivoSelecionado);
                    break;
            }

            return base.OnContextItemSelected(item);
        }

        protected override void OnDestroy()
        {
            // A dialog still showing when the activity goes away would outlive its window, so it
            // is dismissed first.
            ForcaFechamentoDialogo();
            base.OnDestroy();
        }

        public override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            ForcaFechamentoDialogo();
        }

        /// <summary>
        /// Safe to call before the dialog exists or after it has closed, because of the null and
        /// IsShowing checks.
        /// </summary>
        private void ForcaFechamentoDialogo()
        {
            if ((dialogo != null) && (dialogo.IsShowing))
            {
                dialogo.Dismiss();
            }
        }

        #region EventHandlers

        private void IniciaActivity()
        {
            // Must come before SetContentView, which CarregaComponentesVisuais calls next, since
            // window features cannot be requested after content is set.
            RequestWindowFeature(WindowFeatures.IndeterminateProgress);

            CarregaComponentesVisuais();

            // With the global action-bar flag the title texts are set; otherwise the whole header
            // layout is hidden.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.txt_Layout_TituloTopoId).Text = "Manutenção de Anexos";
                GetTextView(Resource.Id.txt_Layout_TituloPrincipalId).Visibility = ViewStates.Gone;
            }
            else
            {
                GetLinearLayout(Resource.Id.layout_Header).Visibility = ViewStates.Gone;
            }

            ExibeListaArquivos();

            // Created last. Results only arrive after this, because OnActivityResult needs a
            // running activity.
            dialogo = new ACN_Dialogo(this);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.acn_manteraudiovideo);

            _lsv_itens = FindViewById<ListView>(Resource.Id.lstManterAudioVideo);
            _btn_procurar = FindViewById<Button>(Resource.Id.btn_ACN_ManterAudioVideo_Procurar);
            _btn_foto = FindViewById<Button>(Resource.Id.btn_ACN_ManterAudioVideo_Foto);
            _btn_video = FindViewById<Button>(Resource.Id.btn_ACN_ManterAudioVideo_Video);
            _btn_audio = FindViewById<Button>(Resource.Id.btn_ACN_ManterAudioVideo_Audio);
            _txv_listaVazia = FindViewById<TextView>(Resource.Id.txv_msg_lista_vazia);

            _btn_foto.Click += (b, c) => { AbreCameraFoto(); };
            _btn_audio.Click += (b, c) => { AbreGravadorSom(); };
            _btn_procurar.Click += (b, c) => { AbreNavegadorArquivos(); };
            _btn_video.Click += (b, c) => { AbreCameraVideo(); };

            // Registering the list makes a long press open the menu built in OnCreateContextMenu.
            RegisterForContextMenu(_lsv_itens);
        }

        /// <summary>
        /// Rebuilds the adapter from a fresh file list on each call, after a copy, a save or a
        /// delete. The empty-list message shows when the count is zero.
        /// </summary>
        private void ExibeListaArquivos()
        {
            List<MDN_File> listaArquivos = MDN_Mensagem.ObtemListaArquivosAnexaveis();
            ArquivosAdapter adapter = new ArquivosAdapter(this, listaArquivos);
            ExibeOcultaListaVazia(_lsv_itens, _txv_listaVazia, listaArquivos.Count <= 0);
            this._lsv_itens.Adapter = adapter;
        }

        #region Manter novos Medias

        /// <summary>
        /// Creates an empty file named with a 14-digit timestamp at seconds resolution in the
        /// images folder and gives its file URI to the camera as EXTRA_OUTPUT. Two photos in the
        /// same second share the name, and then the existing file is reused.
        /// </summary>
        private void AbreCameraFoto()
        {
            Intent takePictureIntent = new Intent(MediaStore.ActionImageCapture);

            try
            {
                _file = new Java.IO.File(MDN_Diretorios.DirArquivosImagens, DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");
                if (!_file.Exists())
                {
                    _file.CreateNewFile();
                }
                takePictureIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(_file));
                this.StartActivityForResult(takePictureIntent, (Int32)ENN_TipoAberturaActivity.Foto);
            }
            catch
            {
                // Any failure, whether creating the file or finding a camera app, shows the same
                // toast.
                ShowToast("Nenhum aplicativo para captura de fotos foi encontrado!", ToastLength.Long);
            }
        }

        private void AbreCameraVideo()
        {
            // No output location is given, so the recorded video comes back as the result intent's
            // Data URI, which GravarAudioOuVideo reads.
            Intent intent = new Intent(MediaStore.ActionVideoCapture);

            //A captura de vídeo retorna um ponteiro para o arquivo !
            try
            {
                StartActivityForResult(intent, (Int32)ENN_TipoAberturaActivity.Video);
            }
            catch (ActivityNotFoundException)
            {
                ShowToast("Nenhum aplicativo para captura de videos foi encontrado!", ToastLength.Long);
            }
        }

        /// <summary>
        /// Tries the standard record-sound action first. If starting it fails, it offers a chooser
        /// that lists every installed package whose name contains "record" as extra targets.
        /// </summary>
        private void AbreGravadorSom()
        {
            try
            {
                Intent intent = new Intent(MediaStore.Audio.Media.RecordSoundAction);
                StartActivityForResult(intent, (Int32)ENN_TipoAberturaActivity.Audio);
            }
            catch (Exception)
            {
                try
                {
                    PackageManager packageManager = PackageManager;
                    IList<PackageInfo> packageInfos = packageManager.GetInstalledPackages(0);
                    List<Intent> intentList = new List<Intent>();
                    foreach (PackageInfo info in packageInfos)
                    {
                        if (info.PackageName.ToString().ToLower().Contains("record"))
                        {
                            intentList.Add(packageManager.GetLaunchIntentForPackage(info.PackageName));
                        }
                    }

                    // The chooser is shown only when at least one package matched; otherwise the
                    // user gets a toast.
                    if (intentList.Count > 0)
                    {
                        Intent chooserIntent = Intent.CreateChooser(new Intent(MediaStore.Audio.Media.RecordSoundAction), "Selecione um gravador de som:");
                        chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentList.ToArray());
                        StartActivityForResult(chooserIntent, (Int32)ENN_TipoAberturaActivity.Audio);
                    }
                    else
                    {
                        ShowToast("Nenhum aplicativo para captura de áudio foi encontrado!", ToastLength.Long);
                    }
                }
                catch (Exception)
                {
                    ShowToast("Nenhum aplicativo para captura de áudio foi encontrado!", ToastLength.Long);
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the app's own file selector, naming this activity in an extra. Its chosen path
        /// comes back in the extra read in OnActivityResult.
        /// </summary>
        private void AbreNavegadorArquivos()
        {
            Intent intent = new Intent(this, typeof(ACN_SelecionarArquivo));

            intent.PutExtra("com.landix.flex.ACN_SelecionarArquivo.INTENT_E_ACTIVITY", "ACN_ManterAudioVideo");

            try
            {
                StartActivityForResult(intent, (Int32)ENN_TipoAberturaActivity.NavegadorArquivos);
            }
            catch
            {
                ShowToast("Nenhum aplicativo para procurar arquivos foi encontrado!", ToastLength.Long);
            }
        }

        private void ProcessaRetornoAtividades(Intent retornoAtividade)
        {
            // Recovers the source type from the tag added in OnActivityResult; an intent without
            // the tag gives Invalido and is dropped.
            ENN_TipoAberturaActivity tipoRetorno = (ENN_TipoAberturaActivity)retornoAtividade.GetIntExtra(EXTRA_TIPO_INTENT, (Int32)ENN_TipoAberturaActivity.Invalido);

            if (tipoRetorno != ENN_TipoAberturaActivity.Invalido)
            {
                // The current path is captured at construction, so a later change of the field
                // does not affect this run.
                new AST_ProcessaRetornoAtividades(this, tipoRetorno, path).Execute(retornoAtividade);
            }
        }

        #region Metodos de Menu de Contexto

        /// <summary>
        /// Returns the chosen file's full path to the caller under Extras.CaminhoAnexo with
        /// Result.Ok, and closes this screen.
        /// </summary>
        private void Anexar(MDN_File arquivoSelecionado)
        {
            Intent resultIntent = new Intent();

            // The attachment path is the listed file itself, in the media folder.
            resultIntent.PutExtra(Extras.CaminhoAnexo, arquivoSelecionado.CaminhoCompleto);

            SetResult(Result.Ok, resultIntent);

            Finish();
        }

        private void Visualizar(MDN_File arquivo)
        {

            // Runs before the type check, so permissions are updated even when the file turns out
            // to be unviewable.
            atualizaPermissoes();

            if (arquivo.TipoArquivo.Tipo == ENN_TipoFile.DESCONHECIDO)
            {
                ExibeDialogAlerta("Tipo de arquivo desconhecido!\n\nNão é possível visualizar.", false);
                return;
            }

            try
            {
                Intent intent = new Intent(Intent.ActionView);
                // Example: "/a/b/clip.3gp" splits into "", "a", "b" and "clip.3gp"; the loop
                // leaves nome = "clip.3gp", and sub is first "/a/b".
                String[] aux = arquivo.CaminhoCompleto.Split('/');
                String nome = "";
                foreach (string n in aux)
                    nome = n;
                // The file's folder, to which the last path segment, nome, is joined on the next
                // line, giving the real full path.
                String sub = arquivo.CaminhoCompleto.Substring(0, arquivo.CaminhoCompleto.Length - (nome.Length) - 1);
                sub = sub + "/" + nome;
                // The MIME type is guessed from the file extension; an unrecognized extension
                // gives null, and the intent then carries the URI without a type.
                String extensao = Java.Net.URLConnection.GuessContentTypeFromName(sub);

                intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(sub)), extensao);
                // Any failure here, including no app able to open the type, falls to the catch and
                // shows the alert.
                this.StartActivity(intent);
            }
            catch
            {
                ExibeDialogAlerta("Não foi possível visualizar o anexo!", false);
            }
        }

        /// <summary>
        /// Delegates deletion to MDN_File, which returns its error text by ref. The list is
        /// refreshed only after a successful delete.
        /// </summary>
        private void Excluir(MDN_File arquivo)
        {
            String erro = "";
            if (!arquivo.Excluir(ref erro))
            {
                ShowToast("Erro ao excluir o arquivo.\n"
                    + erro, ToastLength.Short);
                return;
            }

            ShowToast("Arquivo excluído com sucesso.", ToastLength.Short);
            ExibeListaArquivos();
        }

        /// <summary>
        /// The output from ExecutaChmod is collected into resultado but never inspected, so a
        /// failed chmod does not stop viewing.
        /// </summary>
        private void atualizaPermissoes()
        {
            //executa o comando para alterar a permissão das pastas para RX
            String resultado = "";
            // The chmod is applied before viewing, so the external viewer app can read files in
            // the media folder; only the app itself may write there.
            Ldx_System.ExecutaChmod(new DirectoryInfo(MDN_Diretorios.DirMidia_AudioVideo), 755, ref resultado);
        }

        #endregion

        #endregion
        /// <summary>
        /// Set from the picker's extra in OnActivityResult and passed to each
        /// AST_ProcessaRetornoAtividades. The initial empty value makes the picked-file branch stop
        /// when the intent has no data.
        /// </summary>
        private String path = "";
    }
}
