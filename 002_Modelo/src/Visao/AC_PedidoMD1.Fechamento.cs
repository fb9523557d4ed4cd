/*
 * Runs the order-closing sequence for the order screen and handles its menu actions, keeping the
 * current order in _pedidoControle for every step. Closing starts in IniciaFechamentoPedido and
 * runs an asynchronous validation task. It then moves through ContinuaFechamento,
 * ValidaPercDescontoMaximo and ContinuaFechamentoParte2, then AbreResumo in closing mode, and ends
 * in FinalizaFechamento and ValidaEnvioEmailOrcamento. Steps that open another screen or show a
 * dialog return at once, and the sequence resumes from that screen's result or from the dialog's
 * callback. Background work runs in AST_Generica tasks, and their results come back through
 * OnPosPostExecuteAsyncTask, told apart by the ID set on each task.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Telephony;
using Android.Locations;
using System.Landix;
using Modelo;
using lmmcwrp;
using Android.Graphics;
using DORTATIX;

namespace Visao
{
	//Pedido Orçamento
	public partial class AC_PedidoMD1 : ACN_Base
	{

		#region Overrides

		/// <summary>
		/// Builds the order summary in the background, except in closing mode when the profile
		/// hides the summary: then it goes straight to the delivery-address screen or to a final
		/// confirmation. Every branch that builds a summary first checks that at least one item was
		/// negotiated. It then extracts the fallback product image into DirTemp, because GeraResumo
		/// passes that same path to GeraResumoHTML. If either check fails, the user is alerted and
		/// no task starts.
		/// </summary>
		private void AbreResumo(EN_IdAsyncTask tipo)
		{
			#region Fechamento

			if (tipo == EN_IdAsyncTask.GERA_RESUMO_FECHAMENTO)
			{
				if (MDN_GlobalVars.ParametrosPerfil.IdfOcultaResumoPedidoFechamento)
				{
                    // With delivery-address registration enabled, closing goes through the address
                    // screen, and its result comes back under the ENDERECO_ENTREGA request code.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfCadEndEntrega)
                    {
                        Intent TELA = new Intent(this, typeof(AC_CadastroClienteEndereco));
                        TELA.PutExtra(AC_CadastroClienteEndereco.EXTRA_CODIGO_CLIENTE, _pedidoControle.Cliente.Codigo);
                        TELA.PutExtra(AC_CadastroClienteEndereco.EXTRA_CODIGO_ENDERECO_ENTREGA, _pedidoControle.CodEnd);
                        StartActivityForResult(TELA, (int)EN_RequestCode.ENDERECO_ENTREGA);
                    }
                    else
                    {
                        // Confirming finishes the close at once. Declining resets freight on the
                        // order and its items, recalculates IPI and ST per item, drops the
                        // promotional combo and refreshes the totals.
                        Ldx_AlertDialog.Confirmar("Deseja realmente fechar o pedido?", this,
                            (s, h) => { FinalizaFechamento(); },
                            (s, h) => {
                                //Remove o combo caso o usuario tenha optado por não fechar o pedido.
                                _pedidoControle.VlrFrete = 0;
                                _pedidoControle.ZeraValorFreteItens();
                                _pedidoControle.AtualizaValorIPIeSTItens();
                                _pedidoControle.RemoveComboPromocional();
                                AtualizaTotalizacoesPedido(true, false);
                            });
                    }
				}
				else
				{
					// The summary is only built when at least one item is negotiated; otherwise
					// the close stops here with an alert.
					if (!_pedidoControle.PossuiItemNegociado())
					{
						Ldx_AlertDialog.Alerta("Nenhum item foi negociado no pedido!", this);
						return;
					}

					String erro = "";
					// The extracted file has to exist before the task runs, because the background
					// summary points at this exact path.
					if (!Ldx_File.ExtrairDrawableResource(Resources, Resource.Drawable.png_sem_imagem, MDN_Diretorios.DirTemp + "png_sem_imagem.png", Bitmap.CompressFormat.Png, ref erro))
					{
						Ldx_AlertDialog.Alerta("Não foi possível extrair a imagem padrão para produtos sem imagem." +
												"\nNão será possível gerar o resumo do pedido.", this);
						return;
					}

					// The ID carries tipo, so the post-execute handler can tell a closing summary
					// from a summary opened from the menu.
					AST_Generica asynctask = new AST_Generica() { ID = (int)tipo, OnPosPostExecute = OnPosPostExecuteAsyncTask, MetodoExecucao = GeraResumo, Context = this, ExibeProgressDialog = true };
					asynctask.Execute();
				}
			}

			#endregion

			#region Simplesmente Abre o Resumo

			else
			{
				// View-only path from the menu: same checks as the closing path, but the task ID
				// is whatever tipo was passed in.
				if (!_pedidoControle.PossuiItemNegociado())
				{
					Ldx_AlertDialog.Alerta("Nenhum item foi negociado no pedido!", this);
					return;
				}

				String erro = "";
				if (!Ldx_File.ExtrairDrawableResource(Resources, Resource.Drawable.png_sem_imagem, MDN_Diretorios.DirTemp + "png_sem_imagem.png", Bitmap.CompressFormat.Png, ref erro))
				{
					Ldx_AlertDialog.Alerta("Não foi possível extrair a imagem padrão para produtos sem imagem." +
											"\nNão será possível gerar o resumo do pedido.", this);
					return;
				}

				AST_Generica asynctask = new AST_Generica() { ID = (int)tipo, OnPosPostExecute = OnPosPostExecuteAsyncTask, MetodoExecucao = GeraResumo, Context = this, ExibeProgressDialog = true };
				asynctask.Execute();
			}

			#endregion
		}

		/// <summary>
		/// Runs on the task's background thread and returns the summary HTML as the task result;
		/// the image path must match the one extracted in AbreResumo.
		/// </summary>
		private Object GeraResumo(Object[] param)
		{
            return _pedidoControle.GeraResumoHTML(MDN_Diretorios.DirTemp + "png_sem_imagem.png");
		}

		private void AbreResumoParticipacaoCA()
		{
            // Uses the GERA_RESUMO_PARTICIPACAO_CA ID so the shared post-execute handler knows the
            // result is the campaign participation HTML.
            AST_Generica asynctask = new AST_Generica() { ID = (int)EN_IdAsyncTask.GERA_RESUMO_PARTICIPACAO_CA, OnPosPostExecute = OnPosPostExecuteAsyncTask, MetodoExecucao = GeraResumoParticipacaoCA, Context = this, ExibeProgressDialog = true };
            asynctask.Execute();
		}

        private Object GeraResumoParticipacaoCA(Object[] param)
        {
            // Builds the participation summary of the order's discount campaign for this order
            // code, so CampanhaDesconto has to be set when this menu action is used.
            return _pedidoControle.CampanhaDesconto.GeraResumoParticipacaoHTML(_pedidoControle.Codigo);
        }

        private void AbreIncentivoDC()
        {
            AST_Generica asynctask = new AST_Generica() { ID = (int)EN_IdAsyncTask.INCENTIVO_DC, OnPosPostExecute = OnPosPostExecuteAsyncTask, MetodoExecucao = GeraIncentivoDC, Context = this, ExibeProgressDialog = true };
            asynctask.Execute();
        }

        private Object GeraIncentivoDC(Object[] param)
        {
            // Builds the DC incentive HTML for the current order code on the background thread.
            return MD_Incentivo.GeraIncentivoDCHTML(_pedidoControle.Codigo);
        }

		/// <summary>
		/// Maps each options-menu item id to its action. An id that matches no case is ignored,
		/// because the switch has no default branch.
		/// </summary>
		private void MenuCliqueItem(int itemId)
		{
			switch (itemId)
			{
				case Resource.Id.itLegenda:
					{
						AbreLegendaCores();
					}
					break;

				case Resource.Id.itCabecalho:
					{
						AbreCabecalho();
					}
					break;

				case Resource.Id.itResumo:
					{
						// Opens the summary with GERA_RESUMO, which is the view-only mode, not the
						// closing mode.
						AbreResumo(EN_IdAsyncTask.GERA_RESUMO);
					}
					break;

				case Resource.Id.Menu_PedidoExcluir:
					{
                        ExcluirPedido();
					}
					break;

				case Resource.Id.Menu_PedidoFechar:
					{
						// Entry point of the closing sequence described at the top.
						IniciaFechamentoPedido();
					}
					break;

				case Resource.Id.Menu_PedidoMinimizar:
					{
						MinimizarPedido();
					}
					break;

				case Resource.Id.Menu_PedidoInformacoesCredito:
					{
						AbreSituacaoCliente();
					}
					break;

				case Resource.Id.Menu_Imprimir:
					{
						ImprimirResumoPedido();
					}
					break;

				case Resource.Id.Menu_PedidoForcarPromocao:
					{
						AbreConsultaCombos();
					}
					break;

                case Resource.Id.Menu_PedidoIncentivoDC:
                    {
                        AbreIncentivoDC();
                    } break;

                case Resource.Id.Menu_PedidoPromocaoInteligente:
                    {
                        AbrePoliticaComercial();
                    } break;

                case Resource.Id.Menu_Progressão:
                    {
                        AbreTelaCampanhaDesconto();
                    } break;

				case Resource.Id.Menu_Progressão_Fidelidade:
					{
						AbreResumoParticipacaoCA();
					}break;

                case Resource.Id.Menu_InformacaoEmpresa:
                    {
                        AbreInformacaoEmpresa();
                    }
                    break;

                case Resource.Id.Menu_DescGlobalItens:
                    {
                        AbreDescontoGlobal();
                    } break;
			}
		}

        /// <summary>
        /// Sends the order, client and payment-condition codes to the commercial policy screen; its
        /// result returns under POLITICA_COMERCIAL.
        /// </summary>
        private void AbrePoliticaComercial()
        {
            Intent TELA = new Intent(this, typeof(AC_PoliticaComercial));
            TELA.PutExtra(AC_PoliticaComercial.INTENT_E_COD_PED, _pedidoControle.Codigo);
            TELA.PutExtra(AC_PoliticaComercial.INTENT_E_COD_CLIENTE, _pedidoControle.Cliente.Codigo);
            TELA.PutExtra(AC_PoliticaComercial.INTENT_E_COD_CND_PGTO, _pedidoControle.CondicaoPagamento.Codigo);
            StartActivityForResult(TELA, (int)EN_RequestCode.POLITICA_COMERCIAL);
        }

        /// <summary>
        /// Sends the order and client codes to the discount campaign screen; its result returns
        /// under CAMPANHA_DESCONTO.
        /// </summary>
        private void AbreTelaCampanhaDesconto()
        {
            Intent TELA = new Intent(this, typeof(AC_CampanhaDesconto));
            TELA.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_PED, _pedidoControle.Codigo);
            TELA.PutExtra(AC_CampanhaDesconto.INTENT_E_COD_CLIENTE, _pedidoControle.Cliente.Codigo);
            StartActivityForResult(TELA, (int)EN_RequestCode.CAMPANHA_DESCONTO);
        }

        private void AbreInformacaoEmpresa()
        {
            // Started without a request code, so nothing comes back to this screen from it.
            Intent TELA = new Intent(this, typeof(AC_InfoPedidoEmpresa));
            TELA.PutExtra(AC_InfoPedidoEmpresa.INTENT_E_COD_PED, _pedidoControle.Codigo);
            StartActivity(TELA);
        }

		private void AbreConsultaCombos()
		{
			// Same task pattern; the CONSULTA_COMBOS ID tells the post-execute handler which
			// result it received.
			AST_Generica asynctask = new AST_Generica() { ID = (int)EN_IdAsyncTask.CONSULTA_COMBOS, Context = this, ExibeProgressDialog = true, MetodoExecucao = GeraConsultaCombo, OnPosPostExecute = OnPosPostExecuteAsyncTask };
			asynctask.Execute();
		}

		/// <summary>
		/// Writes the combo query page as combospromocionais.html into DirMidia_Html and returns
		/// true. The task result is only a marker; the page itself is that file.
		/// </summary>
		private Object GeraConsultaCombo(Object[] param)
		{
			MD_CadComboPromocional.GeraConsultaHTML(MDN_Diretorios.DirMidia_Html, "combospromocionais.html");
			return true;
		}

		private void AbreSituacaoCliente()
		{
			// Started without a request code, so nothing comes back from the client situation
			// screen.
			Intent TELA = new Intent(this, typeof(AC_SituacaoCliente));
			TELA.PutExtra(AC_SituacaoCliente.INTENT_E_COD_CLIENTE, _pedidoControle.Cliente.Codigo);
			StartActivity(TELA);
		}

		/// <summary>
		/// Opens item negotiation for one product and passes on the order context it needs. The
		/// result returns under ITEM_PEDIDO.
		/// </summary>
		private void AbreNegociacaoItem(String codProduto, String descItem)
		{
			Intent TELA = new Intent(this, typeof(AC_PedidoItemMD1));
			TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_PRODUTO, codProduto);
			TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
			TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_DESC_PRODUTO, descItem);

            // True only when the product list currently shows previous sales.
            TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_ULTIMAS_VENDAS, _buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.VENDAS_ANTERIORES);

            // A missing commercial policy is sent as "0", but a missing campaign is sent as an
            // empty string, so the item screen has to accept both forms.
            if (_pedidoControle.PoliticaComercial != null)
            {
                TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_POCO, _pedidoControle.PoliticaComercial.Codigo);
            }
            else
            {
                TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_POCO, "0");
            }

            if (_pedidoControle.CampanhaDesconto != null)
            {
                TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_CAMP, _pedidoControle.CampanhaDesconto.Codigo);
            }
            else
            {
                TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_CAMP, "");
            }

			// Debit/credit balances per mode: per seller sends both displayed values, per order
			// sends only the forecast value and "0" for the official one, and any other mode sends
			// "0" for both.
			if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR)
			{
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_PREVISTO, txv_debCredPrevisto.Text);
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_OFICIAL, txv_debCredOficial.Text);
			}
			else if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO)
			{
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_PREVISTO, txv_debCredPrevisto.Text);
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_OFICIAL, "0");
			}
			else
			{
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_PREVISTO, "0");
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_OFICIAL, "0");
			}

			// The payment condition of the previous item is passed on only when the profile
			// selects the condition at item level ("1").
			if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
			{
				TELA.PutExtra(AC_PedidoItemMD1.INTENT_ES_COD_COND_PGTO, _condPgtoItemAnterior);
			}

			StartActivityForResult(TELA, (int)EN_RequestCode.ITEM_PEDIDO);
		}

        /// <summary>
        /// Updates the grid row of codProduto in _DTITENS after an item is negotiated. It saves the
        /// current filter and clears it, so the row can be found even when the filter hides it. It
        /// then narrows the grid to that product, edits or deletes the row, and restores the
        /// previous position and filter.
        /// </summary>
        private void AtualizaValoresGrid(Decimal qtde, String codProduto)
        {
            if (_DTITENS == null)
            {
                return;
            }

            String filtro = _DTITENS.Filtro;
            if (filtro != "")
            {
                _DTITENS.Filter("");
            }

            // The position is saved before the product filter moves the cursor and is restored
            // once the full set is back.
            Int32 lastPosition = _DTITENS.Position;
            _DTITENS.Position = 0;
            // The product code is inserted as a quoted literal into the filter expression, so this
            // matches exact CDPROD values only.
            _DTITENS.Filter("CDPROD = '" + codProduto + "' ");

            if (_DTITENS.RecordCount > 0)
            {
                //Oculta a Lista
                ltv_itens.Visibility = ViewStates.Gone;

                // Deleting happens only in the sold-products list. For example, qtde 0 in VENDIDOS
                // removes the row; qtde 0 in another list keeps it with IDFNEG "0"; qtde 3 writes
                // QTDVND 3 and IDFNEG "1".
                if (qtde <= 0 && _buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.VENDIDOS)
                {
                    _DTITENS.Delete();
                }
                else
                {
                    _DTITENS.Edit();
                    _DTITENS.FieldByName("QTDVND").AsDecimal = qtde;
                    _DTITENS.FieldByName("IDFNEG").AsString = qtde > 0 ? "1" : "0";
                    _DTITENS.Post();
                }

                _DTITENS.Filter("");
                _DTITENS.Position = lastPosition;

                // If a filter was active, the list is rebuilt through FiltraProdutos behind a
                // progress dialog instead of just telling the adapter that the data changed.
                if (filtro != "")
                {
                    ProgressDialogShow("Aguarde...").Show();
                    FiltraProdutos();
                }
                else
                {
                    ((Ldx_ListAdapter)ltv_itens.Adapter).NotifyDataSetChanged();

                    //Exibe a Lista
                    ltv_itens.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                // The product is not in the grid, so nothing is edited; only the position and
                // filter are put back.
                _DTITENS.Filter("");
                _DTITENS.Position = lastPosition;

                if (filtro != "")
                {
                    ProgressDialogShow("Aguarde...").Show();
                    FiltraProdutos();
                }
            }
        }

		/// <summary>
		/// First gate of closing. The date/time and load-validity check must pass. Any item with
		/// zero quantity stops the close: the product list switches to the zero-quantity selection
		/// so the user can fix those items. Otherwise the validation task runs with the
		/// FECHAR_PEDIDO ID, and its handler decides how closing continues.
		/// </summary>
		private void IniciaFechamentoPedido()
		{
            //Valida Data hora e Tabela
            if (!ValidaDataHoraAlteradaValidadeCarga())
            {
                return;
            }

			if (MD_GlobalVars.ValidaItemQuantidadeZero(_pedidoControle.Codigo))
			{
				Ldx_AlertDialog.Alerta("Existe(m) algum(ns) item(ns) no(s) pedido(s) com quantidade igual a zero. " +
										"Por favor altere a quantidade desse(s) item(ns) ou exclua-o(s) do pedido!", this, null, false, ENN_TipoAlerta.NEGATIVO);

				// Group, text filter and state are cleared so the QUANT_ZERO selection lists every
				// zero-quantity item without being narrowed by an earlier search.
				_buscaProdutos.CodGrupo = "";
				_buscaProdutos.Filtro = "";
                _buscaProdutos.Estado = EN_EstadoAplicacao.NONE;
				_buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.QUANT_ZERO;

				ExecutaAsyncTaskSelecionaProdutos();
				return;
			}

			AST_ValidaFechamentoExclusaoPedido asynctask = new AST_ValidaFechamentoExclusaoPedido(this) { ID = (int)EN_IdAsyncTask.FECHAR_PEDIDO, OnPosPostExecute = OnPosPostExecuteAsyncTask };
			asynctask.Execute();
		}

		private void ExcluirPedido()
		{
			// Same validation task as closing, but the EXCLUIR_PEDIDO ID makes the post-execute
			// handler treat it as a deletion.
			AST_ValidaFechamentoExclusaoPedido asynctask = new AST_ValidaFechamentoExclusaoPedido(this) { ID = (int)EN_IdAsyncTask.EXCLUIR_PEDIDO, OnPosPostExecute = OnPosPostExecuteAsyncTask };
			asynctask.Execute();
		}

		#endregion

		#region Funções de Fechamento

		/// <summary>
		/// Picks the next discount step. The DESCONTO_PE_PEDIDO screen comes first if the profile
		/// can view it; otherwise the DESCONTO_COMISSAO screen. Each screen returns here, so
		/// closing continues from its result. Without either right, closing goes straight to the
		/// maximum-discount check.
		/// </summary>
		private void ContinuaFechamento()
		{
            // The discount screens are skipped only for payment condition type "B" when
            // IdfTipoDescontoBonificacao is "0".
            if (_pedidoControle.CondicaoPagamento.IdfTipo != "B" || (_pedidoControle.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0"))
            {
			    if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_PE_PEDIDO)).View)
			    {
                    AbreDescontoPePedido();
			    	return;
			    }
            }

            // Same condition as above; this block is reached only when the profile cannot view the
            // per-order discount module.
            if (_pedidoControle.CondicaoPagamento.IdfTipo != "B" || (_pedidoControle.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0"))
            {
			    if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_COMISSAO)).View)
			    {
				    AbreDescontoComissaoVendedor();
				    return;
			    }
            }
			
			ValidaPercDescontoMaximo();
		}

		

		/// <summary>
		/// Compares the order's average discount with its maximum allowed discount before
		/// continuing. Because &amp;&amp; binds tighter than ||, the check runs for any type other
		/// than "B" and "T". For "B" it runs unless IdfTipoDescontoBonificacao is "2", and for "T"
		/// unless IdfTipoDescontoTroca is "2". For example, type "B" with setting "1" is checked,
		/// while "B" with "2" goes straight to ContinuaFechamentoParte2.
		/// </summary>
		private void ValidaPercDescontoMaximo()
		{
			if (_pedidoControle.CondicaoPagamento.IdfTipo != "B" && _pedidoControle.CondicaoPagamento.IdfTipo != "T" ||
				(_pedidoControle.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "2") ||
				(_pedidoControle.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca != "2"))
			{
				Decimal percentualDesconto = _pedidoControle.DescontoMedio();
				Decimal percentualMaximo = _pedidoControle.SelecionaPercentualDescontoMaximoPedido();

				// Only a strictly higher average blocks anything; an average equal to the maximum
				// passes.
				if (percentualDesconto > percentualMaximo)
				{
					// Mode "1" only warns, then continues when the alert is dismissed.
					if (MDN_GlobalVars.ParametrosPerfil.IdfBloqDescMaxExcedido == "1")
					{
						Ldx_AlertDialog.Alerta("Percentual de desconto máximo excedido!" +
												"\nPercentual Pedido: " +
												new Ldx_Object(percentualDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
												"\nPercentual Máximo: " +
												new Ldx_Object(percentualMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
												"\n\nFechamento permitido.", this, (s, h) => { ContinuaFechamentoParte2(); }, false);
						return;
					}
					else if (MDN_GlobalVars.ParametrosPerfil.IdfBloqDescMaxExcedido == "2")
					{
                        // Mode "2" lets complement orders through. For example, 12.5 against a
                        // maximum of 10 on a normal order shows the alert with an empty callback,
                        // which ends the close.
                        if (_pedidoControle.IdfComplemento)
                        {
                            Ldx_AlertDialog.Alerta("Percentual de desconto máximo excedido!" +
                                                "\nPercentual Pedido: " +
                                                new Ldx_Object(percentualDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                "\nPercentual Máximo: " +
                                                new Ldx_Object(percentualMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                "\n\nComplemento do pedido permitido.", this, (s, h) => { ContinuaFechamentoParte2(); }, false);
                            return;
                        }
                        else
                        {
                            Ldx_AlertDialog.Alerta("Percentual de desconto máximo excedido!" +
                                                "\nPercentual Pedido: " +
                                                new Ldx_Object(percentualDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                "\nPercentual Máximo: " +
                                                new Ldx_Object(percentualMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                "\n\nFechamento não permitido.", this, (s, h) => { }, false);
                            return;
                        }
					}
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfBloqDescMaxExcedido == "3")
                    {
                        // Mode "3" also lets complement orders through. Other orders are asked for
                        // the password; declining removes the promotional combo and stops the
                        // close.
                        if (_pedidoControle.IdfComplemento)
                        {
                            Ldx_AlertDialog.Alerta("Percentual de desconto máximo excedido!" +
                                "\nPercentual Pedido: " +
                                new Ldx_Object(percentualDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                "\nPercentual Máximo: " +
                                new Ldx_Object(percentualMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                "\n\nComplemento do pedido permitido.", this, (s, h) => { ContinuaFechamentoParte2(); }, false);
                            return;
                        }

						Ldx_AlertDialog.Confirmar("Percentual de desconto máximo excedido!" +
                            "\nPercentual Pedido: " +
                            new Ldx_Object(percentualDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                            "\nPercentual Máximo: " +
                            new Ldx_Object(percentualMaximo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                            "\n\nDeseja entrar com a senha para exceder o percentual máximo?", this, (s, h) => AbreSenhaDescontoMaximoPedido(), (s, h) => _pedidoControle.RemoveComboPromocional(), false);
                    }
                    else
                    {
                        // Any other mode value continues without a message.
                        ContinuaFechamentoParte2();
                        return;
                    }
				}
				else
				{
					 ContinuaFechamentoParte2();
				     return;
				}
			}
			else
			{
				ContinuaFechamentoParte2();
			}
		}

		/// <summary>
		/// Applies freight before the summary. IdfFrete "1" or "2" with order freight type "1", or
		/// "3" with the carrier shown and type "0", opens the FOB value screen, and closing resumes
		/// from there. IdfFrete "4" with type "0" calculates CIF by weight here. IdfFrete "5"
		/// applies the multiplier even when the profile does not allow order freight.
		/// </summary>
		private void ContinuaFechamentoParte2()
		{
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "2") && _pedidoControle.IdfTipoFrete == "1" ||
                MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "3" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && _pedidoControle.IdfTipoFrete == "0")
            {
                AbreValorFreteFOB();
                return;
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && _pedidoControle.IdfTipoFrete == "0")
            {
                _pedidoControle.CalculaFreteCIFPorPeso();

                // Totals are refreshed right after the freight change so the summary and the
                // closing use the new values.
                AtualizaTotalizacoesPedido(true, false);
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5")
            {
                _pedidoControle.CalculaFreteMultiplicador();

                AtualizaTotalizacoesPedido(true, false);
            }

            // Email confirmation is skipped when the global setting is "0" or the order is a
            // quote; otherwise the email screen comes before the summary.
            if (MDN_GlobalVars.ParametrosGlobais.IdfSolicitaConfirmacaoEmail.Equals("0")||_pedidoControle.IdfOrcamento)
            {
                AbreResumo(EN_IdAsyncTask.GERA_RESUMO_FECHAMENTO);
            }
            else
            {
                AbreEmailPedido();
            }
		}

		/// <summary>
		/// Saves the order as closed. Any failure before the update returns with an error and skips
		/// the email and approval steps.
		/// </summary>
		private void FinalizaFechamento()
		{
			//Verifica se existe pedido de Brinde
			if (_pedidoControle.ExistePoliticaTipoBrindeRelacionadaPedido())
			{
				// The existing gift order is removed and a new one is generated; the new code is
				// stored on the order only if both steps succeed.
				if (!_pedidoControle.RemovePedidoBrinde())
				{
					Ldx_AlertDialog.Erro("Não foi possível alterar o pedido de brinde!", this, null, true);
					return;
				}
				else
				{
					//Gera o Pedido de Brinde
					String codPedidoBrinde = "0";
					if (!_pedidoControle.GeraPedidoBrinde(ref codPedidoBrinde))
					{
						Ldx_AlertDialog.Erro("O Pedido de brinde não foi gerado!", this, null, true);
						return;
					}
					_pedidoControle.CodPedidoBrinde = codPedidoBrinde;
				}
			}

			// Closing date and status are set in memory here and only reach storage through Update
			// below.
			_pedidoControle.DataFechamento = DateTime.Now;
			_pedidoControle.IdfStatus = ENN_StatusPedido.FECHADO;

			#region Equipe Descarga

			// Detailed logging is turned on only for this block and ends at NENHUM, whatever level
			// was active before.
			MDN_GlobalVars.SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog.DETALHADO);
			MDN_GlobalVars.EscreveLogGeral("/////////// ------------- ///////////", Ldx_Log.EN_NiveisLog.DETALHADO);	
			MDN_GlobalVars.EscreveLogGeral("AC_Pedido.FinalizaFechamento() - Inicio Equipe Descarga",Ldx_Log.EN_NiveisLog.DETALHADO);
			MDN_GlobalVars.EscreveLogGeral("AC_Pedido.FinalizaFechamento() - Código da equipe de descarga gravado anteriormente: " + _pedidoControle.CodEqpDescPedido, Ldx_Log.EN_NiveisLog.DETALHADO); 
			// The discharge team code is replaced with the logged-in user's team; the log lines
			// record the old and new codes.
			_pedidoControle.CodEqpDescPedido = MDN_GlobalVars.Usuario.Equipe.Codigo;
			MDN_GlobalVars.EscreveLogGeral("AC_Pedido.FinalizaFechamento() - Código da equipe de descarga a ser gravado: " + _pedidoControle.CodEqpDescPedido, Ldx_Log.EN_NiveisLog.DETALHADO); 
			MDN_GlobalVars.EscreveLogGeral("AC_Pedido.FinalizaFechamento() - Fim Equipe Descarga", Ldx_Log.EN_NiveisLog.DETALHADO);
			MDN_GlobalVars.SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog.NENHUM);

			#endregion

            #region Atualiza Saldo Temporario D/C

            // Only quotes update the temporary debit/credit balance, and only when the profile
            // enables it for quotes.
            if (_pedidoControle.IdfOrcamento && MDN_GlobalVars.ParametrosPerfil.IdfHabltSaldoDebitoCretitoPedOrc)
            {
                _saldoControle.AtualizaSaldoDebitoCreditoTemporario(_pedidoControle.Equipe.Codigo);
            }

            #endregion

			#region Fecha Pedido
			// A result of zero or less means no row was saved; this is logged as a closing error
			// and the user is alerted.
			if (_pedidoControle.Update() <= 0)
			{
				MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "ERRO FECHAR PEDIDO: " + _pedidoControle.Codigo);
				Ldx_AlertDialog.Erro("Não foi possível fechar o pedido!", this, null, true);
				return;
			}
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EDITAR, "FECHOU PEDIDO: " + _pedidoControle.Codigo);
			#endregion

			ShowToast("Pedido fechado com sucesso!", ToastLength.Short);

            // The connection is closed around the five SyncFS calls and reopened before the email
            // and approval steps that follow.
            Persistencia.Conexao.Connection.Close(); 
            for (int i = 0; i < 5; i++ ) lmmcwrp.Ldx_LandixUtil.SyncFS();
            Persistencia.Conexao.Connection.Open();

            ValidaEnvioEmailOrcamento();
		}

        /// <summary>
        /// For a quote with email sending allowed, asks whether to email it to the client.
        /// Declining, or a non-quote order, goes straight to ValidaEnviaPedidoAprovacao.
        /// </summary>
        private void ValidaEnvioEmailOrcamento() 
        {
            if (_pedidoControle.IdfOrcamento && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteEnviarEmailOrcamento.Equals("0"))
            {
                Ldx_AlertDialog.Confirmar("Deseja enviar o orçamento por e-mail para o cliente?", this, 
                    (s,h) => {
                        IniciaEnvioOrcamentoEmail();
                    }, (s,h)=> {
                        ValidaEnviaPedidoAprovacao();
                    },false);
            }
            else 
            {
                ValidaEnviaPedidoAprovacao();
            }
        }

		/// <summary>
		/// Automatic transmission check. It is active only when the threshold is above zero and the
		/// transmission type is "0". When the pending count reaches the threshold, mandatory mode
		/// starts the discharge at once; otherwise the user is asked. For example, with a threshold
		/// of 5, five pending orders trigger it and four fall through to
		/// ValidaExistePedidoAbertoMinimizado.
		/// </summary>
		private void ValidaEnviaDescargaFechamentoPedido()
		{
			if (MDN_GlobalVars.ParametrosPerfil.NumPedTransmissaoAutomatica > 0 &&
				MDN_GlobalVars.ParametrosPerfil.IdfTipoTransmissaoAutomatica == "0")
			{
				Int32 numPedidosNaoTransmitidos = MDN_GlobalVars.Usuario.Equipe.NumaPedidosNaoTransmitidosTransmissaoAutomatica();

                if (numPedidosNaoTransmitidos >= MDN_GlobalVars.ParametrosPerfil.NumPedTransmissaoAutomatica)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteTransmAutoObrigatoria)
                    {
                        IniciaDescarregar();
                        return;
                    }
                    else
                    {
                        // Declining the discharge continues to the check for open minimized
                        // orders, the same step reached when the threshold is not met.
                        Ldx_AlertDialog.Confirmar("Existe(m) " + numPedidosNaoTransmitidos.ToString() + " pedido(s)/cliente(s) pendente(s) para envio." +
                            "\nDeseja realizar o envio de descarga?", this, (s, h) => IniciaDescarregar(), (s, h) => ValidaExistePedidoAbertoMinimizado(), false);
                        return;
                    }
                }
			}

            ValidaExistePedidoAbertoMinimizado();
		}

		#endregion

	}
}
