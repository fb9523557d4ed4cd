/*
 * Handles the closing steps of the order screen. It first checks the order's discounts against the
 * profile limits. When a limit is exceeded, the user can mark the order as pending approval and
 * save it. After that comes the export ("descarga") step and the optional e-mailing of a quote.
 * Each step is chained through dialog callbacks and activity results, so several paths lead back
 * into ValidaEnviaPedidoAprovacao. The file also opens the order's secondary screens with request
 * codes and dispatches background-task results by integer id. All of this works through the shared
 * _pedidoControle and the item table _DTITENS.
 */
namespace Visao
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;
	using System.Landix;
	using System.Text;
	using System.Resources;

	using lmmcwrp;

	using Android.App;
	using Android.OS;
	using Android.Text;
	using Android.Text.Method;
	using Android.Views;
	using Android.Widget;
	using Android.Content;
	using Android.Provider;
	using Android.Content.PM;

	using Fragment = Android.Support.V4.App.Fragment;
	using FragmentManager = Android.Support.V4.App.FragmentManager;
	using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
	using Android.Content.Res;

	using Modelo;

	public partial class AC_PedidoMD1 : ACN_Base
	{
		/// <summary>
		/// Runs up to two discount checks and then either asks to send the order for approval or
		/// moves on to ValidaEnviaDescargaFechamentoPedido. The first check only runs when
		/// IdfBloqDescMaxExcedido is "4". It compares the order's average discount with
		/// PercDescMaxPedido. The confirm dialogs return at once, so the method ends before the
		/// user answers. The chosen action runs later, from the delegate.
		/// </summary>
		private void ValidaEnviaPedidoAprovacao()
		{
			EN_TipoDescontoEstourado tipoEstouro;
			decimal estouro, descontoPedido, descontoLimite;

			// Set when a confirm dialog was shown. The footer check and the final direct close are
			// then skipped, so the user is asked only once.
			bool descontoTotalEstourado = false;

			if (MDN_GlobalVars.ParametrosPerfil.IdfBloqDescMaxExcedido == "4")
			{
				estouro = _pedidoControle.DescontoMedio();

				descontoLimite = MDN_GlobalVars.ParametrosPerfil.PercDescMaxPedido;
				if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
					descontoLimite = new Ldx_Object(descontoLimite).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

				tipoEstouro = EN_TipoDescontoEstourado.DESCONTO_TOTAL_PEDIDO;
				if (estouro > descontoLimite)
				{
					descontoTotalEstourado = true;
					// Keeps only the amount above the limit. For example, an average of 12.5
					// against a limit of 10 stores 2.5 as the overshoot sent for approval.
					estouro = estouro - descontoLimite;

					// Footer discount as a rounded percentage of the order value. For example, a
					// footer discount of 15 on an order of 200 gives 7.5.
					descontoPedido = new Ldx_Object((_pedidoControle.VlrDescontoPePedido / _pedidoControle.VlrPedido) * 100.00M).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

					descontoLimite = MDN_GlobalVars.ParametrosPerfil.PercMaxDescontoPePedido;
					if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
						descontoLimite = new Ldx_Object(descontoLimite).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

					// If the footer limit is also exceeded, the type becomes DESCONTO_AMBOS;
					// otherwise it stays DESCONTO_TOTAL_PEDIDO.
					if (descontoPedido > descontoLimite)
						tipoEstouro = EN_TipoDescontoEstourado.DESCONTO_AMBOS;
					
					
					// The delegate captures tipoEstouro and estouro as variables. The footer block
					// below is skipped once the flag is set, so their values stay as set here.
					// Declining does nothing and no close starts.
					Ldx_AlertDialog.Confirmar("Desconto total do pedido excedido!\n Deseja enviar pedido para aprovação?", this, delegate
					{
						IniciaDescarregarParaAprovacao(tipoEstouro, estouro);
					}, delegate
					{
					}, false);
				}
			}

			// Runs only when the profile allows exceeding the footer discount and the average
			// check did not already raise a dialog.
			if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteEstourarDescPePedido && !descontoTotalEstourado)
			{
				descontoPedido = new Ldx_Object((_pedidoControle.VlrDescontoPePedido / _pedidoControle.VlrPedido) * 100.00M).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
				descontoLimite = MDN_GlobalVars.ParametrosPerfil.PercMaxDescontoPePedido;
				if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
					descontoLimite = new Ldx_Object(descontoLimite).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
				
				// When the footer discount is within the limit, the close is started here and the
				// method returns, so the final check below does not start it a second time.
				if (descontoPedido > descontoLimite)
				{
					descontoTotalEstourado = true;
					tipoEstouro = EN_TipoDescontoEstourado.DESCONTO_PE_PEDIDO;

					Ldx_AlertDialog.Confirmar("Desconto total do pé do pedido excedido!\n Deseja enviar pedido para aprovação?", this, delegate
					{
						// Only the footer limit was exceeded here, so no average overshoot is
						// computed and zero is stored.
						IniciaDescarregarParaAprovacao(tipoEstouro, 0.0M);
					}, delegate
					{
					}, false);
				}
				else
				{
					ValidaEnviaDescargaFechamentoPedido();
					return;
				}
			}

			// Reached when neither check showed a dialog, for example when IdfBloqDescMaxExcedido
			// is not "4" and footer overshoot is not allowed.
			if (!descontoTotalEstourado)
				ValidaEnviaDescargaFechamentoPedido();
		}
		/// <summary>
		/// Marks the order as pending superior approval and records the overshoot type and amount.
		/// It saves these before export starts. An Update result of zero or less counts as failure.
		/// In that case the promotional combo is removed, an error naming the order code is logged,
		/// an alert is shown and no export begins.
		/// </summary>
		private void IniciaDescarregarParaAprovacao(EN_TipoDescontoEstourado tipoEstouro, decimal estouro)
		{
			_pedidoControle.IdfStatusAprovacaoSuperior = EN_StatusAprovacaoSuperior.PENDENTE_APROVACAO;
			_pedidoControle.IdfDescontoEstourado = tipoEstouro;
			_pedidoControle.PercMedDescTotEstourado = estouro;

			if (_pedidoControle.Update() <= 0)
			{
				_pedidoControle.RemoveComboPromocional();
				MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "ERRO FECHAR PEDIDO: " + _pedidoControle.Codigo);
				Ldx_AlertDialog.Alerta("Não foi possível fechar o pedido!", this, null, false, ENN_TipoAlerta.NEGATIVO);
			}
			else
			{
				IniciaDescarregar();
			}
		}
		private void IniciaDescarregar()
		{
			// A pending export file with a fixed name in DirExportacao means a previous export was
			// not processed. The user can send it now with the DESCARGA_DSC_PENDENTE code or
			// continue to a new export.
			if (System.Landix.Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
			{
				Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado.\n\nDeseja enviá-lo agora?", this, delegate
				{
					AbreDescarregar(EN_RequestCode.DESCARGA_DSC_PENDENTE);
				}, delegate
				{
					ValidaPreDescarga();
				}, false);
			}
			else
				ValidaPreDescarga();
		}
		/// <summary>
		/// Opens the export screen to generate a new file. When MD_Pedido.ExisteDescarga is false,
		/// it first needs the team to have orders for export; their status is updated before
		/// opening. With none, it shows an alert and goes to the minimized-order check instead.
		/// </summary>
		private void ValidaPreDescarga()
		{
			if (!MD_Pedido.ExisteDescarga())
			{
				if (MDN_GlobalVars.Usuario.Equipe.QuantidadePedidoDescarga(false, true) > 0)
					MD_Pedido.UpdateStatusPedidoDescFech();
				else
				{
					Ldx_AlertDialog.Alerta("Não existem novas informações para geração de descarga!", this, delegate
					{
						ValidaExistePedidoAbertoMinimizado();
					});

					return;
				}
			}

			AbreDescarregar(EN_RequestCode.DESCARGA_DSC_GERAR);
		}
		/// <summary>
		/// The request code tells the result handler whether a pending file was sent or a new one
		/// generated.
		/// </summary>
		private void AbreDescarregar(EN_RequestCode code)
		{
			this.StartActivityForResult(typeof(ACN_Descarregar), (int)code);
		}

		/// <summary>
		/// With IdfMantemPedidoMinimizado set and another minimized open order present, that
		/// order's screen opens instead of this module finishing with an Ok result.
		/// </summary>
		private void ValidaExistePedidoAbertoMinimizado()
		{
			if (MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado)
			{
				string codigoPedidoAberto = "";
				if (_pedidoControle.ExistePedidoAbertoMinimizado(ref codigoPedidoAberto))
					AbreTelaPedidoMinimizado();
				else
					FinalizaModuloPedido();
			}
			else
				FinalizaModuloPedido();
		}

		/// <summary>
		/// The profile flag decides whether the user first confirms the e-mail on AC_EmailPedido or
		/// the quote is generated and sent straight away.
		/// </summary>
		private void IniciaEnvioOrcamentoEmail()
		{
			if (MDN_GlobalVars.ParametrosPerfil.IdfConfirmaEmailOrcamento)
				AbreEmailOrcamento();
			else
				GeraEnviaOrcamentoEmail();
		}
		/// <summary>
		/// When the quote file cannot be built, the error text is shown and the close continues
		/// through ValidaEnviaPedidoAprovacao. When no connection is configured, the connection
		/// screen opens. Its result comes back through ValidaRetornoConfiguracaoConexao.
		/// </summary>
		private void GeraEnviaOrcamentoEmail()
		{
			string erro = "";

			if (_pedidoControle.GerarArquivoOrcamentoPedido(ref erro))
			{
				MDN_Conexao conexao = new MDN_Conexao();
				if (conexao.IsEmpty)
				{
					conexao = null;
					this.StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.EXIBE_CONFIGURACAO_CONEXAO);
				}
				else
					ExecutaEnvioPedidoEmail(conexao);
			}
			else
			{
				Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo de email.\nErro: " + erro, this, delegate
				{
					ValidaEnviaPedidoAprovacao();
				}, false, ENN_TipoAlerta.NENHUM);
			}
		}

		private void AbreEmailOrcamento()
		{
			Intent intent = new Intent(this, typeof(AC_EmailPedido));
			intent.PutExtra(AC_EmailPedido.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			intent.PutExtra(AC_EmailPedido.INTENT_E_TIPO_EMAIL, MDN_Constant.C_ORCAMENTO);
			StartActivityForResult(intent, (int)EN_RequestCode.EMAIL_ORCAMENTO);
		}

		/// <summary>
		/// On Ok, a new MDN_Conexao is built and the send runs. On any other result, sending is
		/// skipped and the order close continues.
		/// </summary>
		private void ValidaRetornoConfiguracaoConexao(Result resultadoActivity)
		{
			if (resultadoActivity == Result.Ok)
			{
				MDN_Conexao conexao = new MDN_Conexao();
				ExecutaEnvioPedidoEmail(conexao);
			}
			else
			{
				ValidaEnviaPedidoAprovacao();
			}
		}
		/// <summary>
		/// Shows a progress gauge, sends the generic envelopes, then dismisses and disposes the
		/// gauge once the call has returned its counts. Whatever the outcome, dismissing the alert
		/// continues the close through ValidaEnviaPedidoAprovacao.
		/// </summary>
		private void ExecutaEnvioPedidoEmail(MDN_Conexao conexao)
		{
			DIN_GaugeTransmissao dinTransmissao = new DIN_GaugeTransmissao(this, conexao, "Enviando envelopes Genéricos");
			dinTransmissao.Show();

			string erro = "";
			int numEnvelopesTransmitir = 0;
			int numEnvelopesEnviados = 0;
			bool exportou = dinTransmissao.EnviaEnvelopesGenericos(ref erro, ref numEnvelopesTransmitir, ref numEnvelopesEnviados);

			dinTransmissao.Dismiss();
			dinTransmissao.Dispose();

			string mensagem = "";

			if (exportou == false)
				mensagem = erro;
			else
			{
				// Equal counts give the success text, including 0 of 0. For example, 1 of 3 gives
				// the partial text, and 0 of 3 asks the user to check the connection.
				if (numEnvelopesEnviados == numEnvelopesTransmitir)
					mensagem = "Todos os envelopes foram enviados para o LMMS com sucesso.";
				else if (numEnvelopesEnviados > 0)
					mensagem = "Não foi possível enviar todos os envelopes para o LMMS.";
				else
					mensagem = "Nenhum envelope foi enviado ao LMMS. Verifique os dados de conexão.";
			}

			Ldx_AlertDialog.Alerta(mensagem, this, delegate
			{
				ValidaEnviaPedidoAprovacao();
			}, false, ENN_TipoAlerta.NENHUM);
		}

		/// <summary>
		/// Returns Ok to the calling activity before closing this one.
		/// </summary>
		private void FinalizaModuloPedido()
		{
			this.SetResult(Result.Ok);
			this.Finish();
		}

		// DIALOG DE SENHA DE LIBERACAO DE DESCONTO
		private void AbreSenhaDescontoMaximoPedido()
		{
			// The entered text goes to ConfirmarSenha, which decides whether the close continues.
			new Ldx_InputDialog(this, ConfirmarSenha, null, "Digite a senha para liberar o desconto máximo", "", null, true, 8).Show();
		}
		/// <summary>
		/// An empty entry or a failed PasswdCryptCmp shows an alert and returns false. The entry is
		/// compared after trimming, so spaces around either password do not matter. A match
		/// continues with ContinuaFechamentoParte2 and returns true.
		/// </summary>
		private bool ConfirmarSenha(string senha)
		{
			if (senha == "")
			{
				Ldx_AlertDialog.Alerta("Digite a senha!", this);
				return false;
			}

			if (!(new Ldx_LandixUtil()).PasswdCryptCmp(senha.Trim(), MDN_GlobalVars.ParametrosPerfil.SenhaLiberaDesconto.Trim()))
			{
				Ldx_AlertDialog.Alerta("Senha inválida!", this);
				return false;
			}

			ContinuaFechamentoParte2();

			return true;
		}

		/// <summary>
		/// Each of these screens gets the order code and its own request code, which the activity
		/// result handler uses to tell the returns apart.
		/// </summary>
		private void AbreDescontoPePedido()
		{
			Intent intent = new Intent(this, typeof(AC_DescontoPePedido));
			intent.PutExtra(AC_DescontoPePedido.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			StartActivityForResult(intent, (int)EN_RequestCode.DESCONTO_PE_PEDIDO);
		}
		private void AbreDescontoComissaoVendedor()
		{
			Intent intent = new Intent(this, typeof(AC_DescontoComissaoVendedor));
			intent.PutExtra(AC_DescontoComissaoVendedor.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			StartActivityForResult(intent, (int)EN_RequestCode.DESCONTO_COMISSAO_VENDEDOR);
		}
		private void AbreValorFreteFOB()
		{
			Intent intent = new Intent(this, typeof(AC_ValorFreteFOB));
			intent.PutExtra(AC_ValorFreteFOB.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			StartActivityForResult(intent, (int)EN_RequestCode.VALOR_FRETE_FOB);
		}

		/// <summary>
		/// Same screen as the quote e-mail, but with C_PEDIDO as the e-mail type and EMAIL_PEDIDO
		/// as the request code.
		/// </summary>
		private void AbreEmailPedido()
		{
			Intent intent = new Intent(this, typeof(AC_EmailPedido));
			intent.PutExtra(AC_EmailPedido.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			intent.PutExtra(AC_EmailPedido.INTENT_E_TIPO_EMAIL, MDN_Constant.C_PEDIDO);
			StartActivityForResult(intent, (int)EN_RequestCode.EMAIL_PEDIDO);
		}

		/// <summary>
		/// Two checks must pass before the print screen opens: the negotiated items must be valid
		/// for printing, and the summary must be built. Either failure shows the message returned
		/// through the out parameter.
		/// </summary>
		private void ImprimirResumoPedido()
		{
			string mensagem;

			if (_pedidoControle.ValidarItensNegociadosImpressao(out mensagem))
			{
				if (_pedidoControle.ImprimirResumoPedido(out mensagem))
				{
					Intent i = new Intent();

					i.SetClass(this, typeof(ACN_Imprimir));
					i.PutExtra("CODIGO_PEDIDO", _pedidoControle.Codigo);
					i.PutExtra("EXTRA_TITULO_ACTIVITY", "Resumo do Pedido");
					this.StartActivity(i);
				}
				else
					Ldx_AlertDialog.Alerta(mensagem, this, null, false, ENN_TipoAlerta.NENHUM);
			}
			else
				Ldx_AlertDialog.Alerta(mensagem, this, null, false, ENN_TipoAlerta.NENHUM);
		}

		private void AbreCatalogo()
		{
			Intent intent = new Intent(this, typeof(ACN_Catalogo));
			intent.PutExtra(ACN_Catalogo.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			StartActivityForResult(intent, (int)EN_RequestCode.CATALOGO);
		}

		/// <summary>
		/// Receives background-task results by id: 0 loads items, 1 refreshes the list, 2 and 5
		/// show the order summary, 8 the campaign participation, 3 follows a deletion, 4 continues
		/// the close, 6 shows combos and 7 the incentive page. Ids without a branch are ignored.
		/// </summary>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
		{
			if (idAsyncTask == 0)
			{
				// Load done: the list is filled, progress hidden and the filter unlocked. Product
				// search opens when both profile flags are set and there are no items. Otherwise,
				// a pending reload flag is only cleared. Otherwise, search opens when the list is
				// empty and search state is NONE.
				_DTITENS = (Ldx_DbDataTable)result;

				CarregaListViewItens();

				this.ProgressDialogHide();
				_lockFiltro = false;

				if (MDN_GlobalVars.ParametrosPerfil.IdfExibeBuscaProdAberturaPedido && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe && _DTITENS.IsEmpty)
				{
					AbreBuscaProdutos();
				}
				else if (_idfRecarregarGridItens)
					_idfRecarregarGridItens = false;
				else if (_DTITENS.IsEmpty && _buscaProdutos.Estado == EN_EstadoAplicacao.NONE)
				{
					AbreBuscaProdutos();
				}
			}
			else if (idAsyncTask == 1)
			{
				_DTITENS = (Ldx_DbDataTable)result;

				((Ldx_ListAdapter)ltv_itens.Adapter).NotifyDataSetChanged();
				// The empty-list view is shown when RecordCount is zero or less.
				ExibeOcultaListaVazia(ltv_itens, txv_listaVazia, _DTITENS.RecordCount <= 0);

				this.ProgressDialogHide();
				_lockFiltro = false;
			}
			else if (idAsyncTask == 2 || idAsyncTask == 5)
			{
				Intent i = new Intent(this, typeof(ACN_Html));
				// The HTML text of the result is written to a temp file with FileMode.Create, so
				// any previous file is overwritten. Id 2 opens it for viewing and id 5 as part of
				// the close, which the request code tells apart.
				FileStream f = new FileStream(MDN_Diretorios.DirTemp + "resumo.html", FileMode.Create);
				byte[] bytesArray = System.Text.Encoding.Default.GetBytes(result.ToString());
				f.Write(bytesArray, 0, bytesArray.Length);
				f.Close();
				i.PutExtra(ACN_Html.INTENT_E_TITULO, "Resumo do Pedido");
				i.PutExtra(ACN_Html.INTENT_E_ARQUIVO, MDN_Diretorios.DirTemp + "resumo.html");	
				i.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.RESUMO_PEDIDO);
				StartActivityForResult(i, (idAsyncTask == 2) ? (int)EN_RequestCode.RESUMO_PEDIDO_VISUALIZACAO : (int)EN_RequestCode.RESUMO_PEDIDO_FECHAMENTO);
			}
			// RESUMO DE PARTICIPAÇÃO DA CAMPANHA DE DESCONTO
			else if (idAsyncTask == 8)
			{
				Intent i = new Intent(this, typeof(ACN_Html));
				FileStream f = new FileStream(MDN_Diretorios.DirTemp + "resumoParticipacaoCA.html", FileMode.Create);
				byte[] bytesArray = System.Text.Encoding.Default.GetBytes(result.ToString());
				f.Write(bytesArray, 0, bytesArray.Length);
				f.Close();
				i.PutExtra(ACN_Html.INTENT_E_TITULO, "Resumo da Participação");
				i.PutExtra(ACN_Html.INTENT_E_ARQUIVO, MDN_Diretorios.DirTemp + "resumoParticipacaoCA.html");
				i.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.RESUMO_PEDIDO);
				// Started without a request code, so no result comes back to this screen.
				StartActivity(i);
			}
			// APAGOU DIRETO OU DESCONTINUOU
			else if (idAsyncTask == 3)
			{
				// After a deletion, a commercial-policy or discount-campaign order stays open.
				// Totals are refreshed and product selection runs again by description. Other
				// orders finish, or open the remaining minimized order.
				if (_pedidoControle.IsPoliticaComercial)
				{
					AtualizaTotalizacoesPedido(true, false);
					_pedidoControle.SetaAmbientePedido();

					// SELECIONA PRODUTOS PARA INCLUSÃO
					_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.DESCRICAO;
					ExecutaAsyncTaskSelecionaProdutos();
				}
				/* INICIO CAMPANHA DESCONTO */
				else if (_pedidoControle.IsCampanhaDesconto)
				{
					AtualizaTotalizacoesPedido(true, false);
					_pedidoControle.SetaAmbientePedido();

					// SELECIONA PRODUTOS PARA INCLUSÃO
					_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.DESCRICAO;
					ExecutaAsyncTaskSelecionaProdutos();
				}
				/* FIM CAMPANHA DESCONTO */
				else
				{
					if (MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado)
					{
						string codigoPedidoAberto = "";
						if (_pedidoControle.ExistePedidoAbertoMinimizado(ref codigoPedidoAberto))
							AbreTelaPedidoMinimizado();
						else
						{
							ShowToast("Pedido excluído com sucesso!", ToastLength.Short);
							this.Finish();
						}
					}
					else
					{
						ShowToast("Pedido excluído com sucesso!", ToastLength.Short);
						this.Finish();
					}
				}
			}
			// FIM APAGA DIRETO OU DESCONTINUOU
			// CONTINUAR
			else if (idAsyncTask == 4)
			{
				if (_pedidoControle.IsPoliticaComercial)
				{
					// The result of task 4 must be a bool here.
					if ((bool)result)		// EXISTE ALGUM ITEM QUE FOI SELECIONADO POR MEIO DE UM DOS 3 TIPOS
					{
						_pedidoControle.SetaAmbientePedido();
						_pedidoControle.AtualizaStatusItensPolitica();

						// SELECIONA PRODUTOS PARA INCLUSÃO
						_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.DESCRICAO;
						ExecutaAsyncTaskSelecionaProdutos();
					}
					else
					{
						// With no item selected, products outside the policy are listed on their
						// own screen when there are any. The table is disposed in both cases.
						Ldx_DbDataTable dt = _pedidoControle.SelecionaProdutoSemPolitica();

						if (dt.RecordCount > 0)
						{
							Intent intent = new Intent(this, typeof(AC_ItensSemPoliticaComercial));
							intent.PutExtra(AC_ItensSemPoliticaComercial.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);

							if (_pedidoControle.IsPoliticaComercial)
								intent.PutExtra(AC_ItensSemPoliticaComercial.INTENT_E_COD_POCO, _pedidoControle.PoliticaComercial.Codigo);
							else
								intent.PutExtra(AC_ItensSemPoliticaComercial.INTENT_E_COD_POCO, "0");

							StartActivity(intent);
						}

						dt.Dispose();
					}
				}
				/* INICIO CAMPANHA DESCONTO */
				else if (_pedidoControle.IsCampanhaDesconto)
				{
					if ((bool)result)		// EXISTE ALGUM ITEM QUE FOI SELECIONADO POR MEIO DE UM DOS 3 TIPOS
					{
						_pedidoControle.SetaAmbientePedido();

						// SELECIONA PRODUTOS PARA INCLUSÃO
						_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.DESCRICAO;
						ExecutaAsyncTaskSelecionaProdutos();
					}
					else
					{
						AbreResumoParticipacaoCA();
					}
				}
				/* FIM CAMPANHA DESCONTO */
				else
				{
					// SE O PEDIDO NÃO POSSUIR NENHUM ITEM, IRÁ EXCLUÍ-LO
					if (_pedidoControle.IsEmpty)
					{
						ShowToast("Pedido excluído com sucesso!", ToastLength.Short);

						this.SetResult(Result.Ok);
						this.Finish();
					}
					else
					{
						ContinuaFechamento();
					}
				}
			}
			else if (idAsyncTask == 6)
			{
				Intent i = new Intent(this, typeof(ACN_Html));
				i.PutExtra(ACN_Html.INTENT_E_TITULO, "Combos Promocionais");
				// Opens a fixed file from DirMidia_Html; the task result is not used.
				i.PutExtra(ACN_Html.INTENT_E_ARQUIVO, MDN_Diretorios.DirMidia_Html + "combospromocionais.html");
				StartActivity(i);
			}
			/* INICIO INCENTIVO DÉBITO/CRÉDITO */
			else if (idAsyncTask == 7)
			{
				Intent i = new Intent(this, typeof(ACN_Html));
				// Like the summary, the result is written to a temp file that is overwritten on
				// every call.
				FileStream f = new FileStream(MDN_Diretorios.DirTemp + "incentivoDC.html", FileMode.Create);
				byte[] bytesArray = System.Text.Encoding.Default.GetBytes(result.ToString());
				f.Write(bytesArray, 0, bytesArray.Length);
				f.Close();
				i.PutExtra(ACN_Html.INTENT_E_TITULO, "Incentivo de Débito/Crédito");
				i.PutExtra(ACN_Html.INTENT_E_ARQUIVO, MDN_Diretorios.DirTemp + "incentivoDC.html");
				StartActivity(i);
			}
		}
	}
}
