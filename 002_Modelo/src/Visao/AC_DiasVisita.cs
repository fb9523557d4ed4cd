/*
 * Lets the user mark, for one client and one team, the weekdays on which the client is visited,
 * each with a visit sequence and an optional week type. OnCreate builds the screen and loads the
 * client named by the intent extra. It then fills the week spinner, then the team spinner, then
 * the seven day rows from MD_DiaVisita records, and picking another team reloads the rows.
 * Confirmar validates the fields and then walks Sunday to Saturday, writing checked days through
 * GravaVisita and unchecked days through DeletaVisita. Records carry an IdfIAE flag: "I" for rows
 * inserted here, "A" for changed rows and "E" for removed rows.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Modelo;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only; because orientation and screen-size changes are listed in
    /// ConfigurationChanges, Android does not recreate the activity on those changes, so the typed
    /// values stay on screen.
    /// </summary>
    [Activity(Label = "Dias de Visita", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_DiasVisita : ACN_Base
    {

        /// <summary>
        /// Intent extra key for the client code; the caller must set it, and IniciaActivity cancels
        /// the opening when the client it loads comes back empty.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_DiasVisita.INTENT_E_COD_CLIENTE";
        /// <summary>
        /// One checkbox per weekday marks whether the client is visited that day; each is paired
        /// with the EditText of the same day, which holds that day's sequence and is enabled,
        /// focused or cleared by ControlaHabilitacaoCampo.
        /// </summary>
        private CheckBox ckb_segunda;
        private CheckBox ckb_terca;
        private CheckBox ckb_quarta;
        private CheckBox ckb_quinta;
        private CheckBox ckb_sexta;
        private CheckBox ckb_sabado;
        private CheckBox ckb_domingo;
        /// <summary>
        /// Sequence fields; Confirmar reads them with int.Parse, after ValidaCampos has made sure
        /// the field of every checked day is not blank.
        /// </summary>
        private EditText edt_segunda;
        private EditText edt_terca;
        private EditText edt_quarta;
        private EditText edt_quinta;
        private EditText edt_sexta;
        private EditText edt_sabado;
        private EditText edt_domingo;
        /// <summary>
        /// Team selector; its selected CDEQP value is the team code used by every MD_DiaVisita
        /// lookup and write, and changing it reloads the day rows.
        /// </summary>
        private COB_Spinner spn_vendedor;
        /// <summary>
        /// Week-type selector; its position is stored as IdfSemana on every day written by
        /// GravaVisita.
        /// </summary>
        private Spinner spn_semana;
        /// <summary>
        /// Client loaded from the intent; its Codigo keys every visit record, the log entry and the
        /// message calls.
        /// </summary>
        private MD_Cliente _clienteControle;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This also runs after the client failed to load, because IniciaActivity assigns
            // _clienteControle before checking it and only returns early.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.DIA_VISITA, _clienteControle.Codigo);
        }

        /// <summary>
        /// Order matters: the views must exist before anything is loaded, and the team spinner must
        /// be configured before CarregaCamposDiasVisita, which reads its selected value.
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));

            // An empty client shows an alert whose callback cancels the opening; nothing below
            // runs, so no spinner or day field is loaded.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate { CancelaAbertura(); }, false,ENN_TipoAlerta.NENHUM);
                return;
            }

            GetTextView(Resource.Id.tv_name).Text = "Dias de Visita";
            GetTextView(Resource.Id.tv_second_name).Text = _clienteControle.RazaoSocial;

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.DIA_VISITA, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _clienteControle.Codigo);

            GetImageButton(Resource.Id.imb_message).Click += delegate { AbreModuloMensagens(EN_Modulos.DIA_VISITA, _clienteControle.Codigo); };

            CarregaSpinnerSemana();
            CarregaSpinnerVendedor();
            CarregaCamposDiasVisita();


            ACN_Mensagem.ExibeMensagensSeNecessario(Modelo.EN_Modulos.DIA_VISITA, _clienteControle.Codigo, this);

        }


        /// <summary>
        /// The handlers wired here use _clienteControle, which IniciaActivity assigns only after
        /// this method returns, so they rely on firing later.
        /// </summary>
        private void CarregaComponentesVisuais()
        {

            SetContentView(Resource.Layout.lay_dia_visita);
            GetFrameLayout(Resource.Id.fray_top).Visibility = Android.Views.ViewStates.Visible;

            spn_vendedor = GetCobSpinner(Resource.Id.cob_equipe);
            spn_semana = GetSpinner(Resource.Id.spn_tipoSemana);

            ckb_segunda = FindViewById<CheckBox>(Resource.Id.ckb_segund);
            ckb_terca = FindViewById<CheckBox>(Resource.Id.ckb_terca);
            ckb_quarta = FindViewById<CheckBox>(Resource.Id.ckb_quarta);
            ckb_quinta = FindViewById<CheckBox>(Resource.Id.ckb_quinta);
            ckb_sexta = FindViewById<CheckBox>(Resource.Id.ckb_sexta);
            ckb_sabado = FindViewById<CheckBox>(Resource.Id.ckb_sabado);
            ckb_domingo = FindViewById<CheckBox>(Resource.Id.ckb_domingo);
            edt_segunda = FindViewById<EditText>(Resource.Id.edt_seq_segund);
            edt_terca = FindViewById<EditText>(Resource.Id.edt_seq_terca);
            edt_quarta = FindViewById<EditText>(Resource.Id.edt_seq_quarta);
            edt_quinta = FindViewById<EditText>(Resource.Id.edt_seq_quinta);
            edt_sexta = FindViewById<EditText>(Resource.Id.edt_seq_sexta);
            edt_sabado = FindViewById<EditText>(Resource.Id.edt_seq_sabado);
            edt_domingo = FindViewById<EditText>(Resource.Id.edt_seq_domingo);

            // Each day's checkbox drives only its own sequence field: checking enables and focuses
            // it, and unchecking disables and empties it.
            ckb_segunda.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_segunda, edt_segunda); };
            ckb_terca.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_terca, edt_terca); };
            ckb_quarta.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_quarta, edt_quarta); };
            ckb_quinta.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_quinta, edt_quinta); };
            ckb_sexta.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_sexta, edt_sexta); };
            ckb_sabado.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_sabado, edt_sabado); };
            ckb_domingo.CheckedChange += delegate { ControlaHabilitacaoCampo(ckb_domingo, edt_domingo); };

            GetImageButton(Resource.Id.imb_confirmar).Click += delegate { Confirmar(); };

            // Selecting another team re-reads all seven days for that team, replacing anything
            // typed but not yet confirmed.
            spn_vendedor.ItemSelected += delegate { CarregaCamposDiasVisita(); };

            AddDisposable(ckb_segunda);
            AddDisposable(ckb_terca);
            AddDisposable(ckb_quarta);
            AddDisposable(ckb_quinta);
            AddDisposable(ckb_sexta);
            AddDisposable(ckb_sabado);
            AddDisposable(ckb_domingo);
            AddDisposable(edt_segunda);
            AddDisposable(edt_terca);
            AddDisposable(edt_quarta);
            AddDisposable(edt_quinta);
            AddDisposable(edt_sexta);
            AddDisposable(edt_sabado);
            AddDisposable(edt_domingo);
            AddDisposable(spn_vendedor);
            AddDisposable(spn_semana);
        }

        /// <summary>
        /// Fills the week spinner from the TiposSemana string array; the positions in that array
        /// are the values stored as IdfSemana.
        /// </summary>
        private void CarregaSpinnerSemana()
        {
            var adaptador = new ArrayAdapter<string>(this, Resource.Layout.lay_combo_generico, Resources.GetStringArray(Resource.Array.TiposSemana));
            adaptador.SetDropDownViewResource(Resource.Layout.lay_dialogo_combo_generico);
            spn_semana.Adapter = adaptador;

            // With the profile's week filter on, the starting position comes from the stored
            // record, and an empty IdfSemana counts as 0; for example "2" selects position 2 and
            // "" selects position 0.
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
            {
                // Reads the week type from the logged-in user's team; CarregaCamposDiasVisita then
                // shows the one of the team chosen in the spinner.
                var diaVisita = new MD_DiaVisita(_clienteControle.Codigo, MDN_GlobalVars.Usuario.Equipe.Codigo);
                {
                    if (!diaVisita.IsEmpty)
                    {
                        spn_semana.SetSelection(int.Parse(diaVisita.IdfSemana == "" ? "0" : diaVisita.IdfSemana));
                    }
                    else
                    {
                        spn_semana.SetSelection(0);
                    }
                }
            }
            else
            {
                // With the filter off, both week rows are hidden and position 0 is kept, so every
                // write stores IdfSemana "0".
                GetTableRow(Resource.Id.trw_tipo_semana).Visibility = Android.Views.ViewStates.Gone;
                GetTableRow(Resource.Id.trw_tipo_semana_label).Visibility = Android.Views.ViewStates.Gone;
                spn_semana.SetSelection(0);
            }

        }

        /// <summary>
        /// Binds the team spinner to the rows from SelecionaEquipesSupervisionadas, showing DSNOME
        /// and returning CDEQP, and preselects the user's own team.
        /// </summary>
        private void CarregaSpinnerVendedor()
        {
            spn_vendedor.ConfiguraSpinner(this, Resource.Layout.lay_combo_generico, Resource.Layout.lay_dialogo_combo_generico, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas());
            spn_vendedor.SetDisplayColumn("DSNOME");
            spn_vendedor.SetValueColumn("CDEQP");
            spn_vendedor.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);


            // Users who are not supervisors get both team rows hidden, so they cannot move off the
            // preselected value.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                GetTableRow(Resource.Id.trw_eqp).Visibility = Android.Views.ViewStates.Gone;
                GetTableRow(Resource.Id.trw_eqp_label).Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Does nothing while no team is selected. For each day it loads the record for this
        /// client, team and day. The box is checked only when a record exists and is not flagged
        /// "E", and the field shows its Sequencia or stays empty. For example, a record flagged "E"
        /// with sequence 5 shows as unchecked and blank.
        /// </summary>
        private void CarregaCamposDiasVisita()
        {
            if (spn_vendedor.IsSelected())
            {
                var diaVisita = default(MD_DiaVisita);
                var codEquipe = spn_vendedor.GetSelectedValue();
                
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfDomingo);
                ckb_domingo.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_domingo.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSegunda);
                ckb_segunda.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_segunda.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfTerca);
                ckb_terca.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_terca.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfQuarta);
                ckb_quarta.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_quarta.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfQuinta);
                ckb_quinta.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_quinta.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSexta);
                ckb_sexta.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_sexta.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSabado);
                ckb_sabado.Checked = !diaVisita.IsEmpty && diaVisita.IdfIAE != "E";
                edt_sabado.Text = diaVisita.IsEmpty || diaVisita.IdfIAE == "E" ? "" : diaVisita.Sequencia.ToString();

                // The week spinner follows the selected team's record, falling back to 0 when that
                // team has none; this overrides the position set in CarregaSpinnerSemana.
                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
                {
                    var semanaEquipe = new MD_DiaVisita(_clienteControle.Codigo, codEquipe);
                    spn_semana.SetSelection(semanaEquipe.IsEmpty ? 0 : int.Parse(semanaEquipe.IdfSemana == "" ? "0" : semanaEquipe.IdfSemana));
                }
            }
        }

        /// <summary>
        /// Does nothing unless ValidaCampos passes, then handles Sunday to Saturday in turn. A
        /// failing write shows its error and returns at once, so days already handled stay written
        /// and the screen stays open.
        /// </summary>
        private void Confirmar()
        {
            if (ValidaCampos())
            {  
                var diaVisita = default(MD_DiaVisita);
                // All seven days are written under the team selected at the moment of confirming.
                var codEquipe = spn_vendedor.GetSelectedValue();

                //DOMINGO
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfDomingo);
                if (ckb_domingo.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_domingo.Text.Trim())))
                        return;  
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //SEGUNDA
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSegunda);
                if (ckb_segunda.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_segunda.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //TERCA
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfTerca);
                if (ckb_terca.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_terca.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //QUARTA
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfQuarta);
                if (ckb_quarta.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_quarta.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //QUINTA
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfQuinta);
                if (ckb_quinta.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_quinta.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //SEXTA
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSexta);
                if (ckb_sexta.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_sexta.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                //SABADO
                diaVisita = new MD_DiaVisita(_clienteControle.Codigo, codEquipe, MD_DiaVisita.const_idfSabado);
                if (ckb_sabado.Checked)
                {
                    if (!GravaVisita(diaVisita, int.Parse(edt_sabado.Text.Trim())))
                        return;
                }
                else
                {
                    if (!DeletaVisita(diaVisita))
                        return;
                }


                // Reached only when every one of the seven days was written or removed without
                // error.
                ShowToast("Dias de visita confirmados com sucesso!");
                Finish();

            }
        }

        /// <summary>
        /// Checks Monday to Sunday and stops at the first checked day whose sequence is blank or
        /// only spaces, alerting and focusing that field; only emptiness is tested here.
        /// </summary>
        private bool ValidaCampos()
        {
            if (ckb_segunda.Checked && edt_segunda.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência da segunda-feira!", this); edt_segunda.RequestFocus(); return false; }

            if (ckb_terca.Checked && edt_terca.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência da terça-feira!", this); edt_terca.RequestFocus(); return false; }

            if (ckb_quarta.Checked && edt_quarta.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência da quarta-feira!", this); edt_quarta.RequestFocus(); return false; }

            if (ckb_quinta.Checked && edt_quinta.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência da quinta-feira!", this); edt_quinta.RequestFocus(); return false; }

            if (ckb_sexta.Checked && edt_sexta.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência da sexta-feira!", this); edt_sexta.RequestFocus(); return false; }

            if (ckb_sabado.Checked && edt_sabado.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência do sábado!", this); edt_sabado.RequestFocus(); return false; }

            if (ckb_domingo.Checked && edt_domingo.Text.Trim() == "")
            { Ldx_AlertDialog.Alerta("Digite o número da sequência do domingo!", this); edt_domingo.RequestFocus(); return false; }

            return true;
        }

        /// <summary>
        /// Puts the new sequence and week on the loaded record, then inserts it flagged "I" when no
        /// row exists, or updates it otherwise. A row still flagged "I" keeps that flag. Any other
        /// row is compared with a fresh read: it is skipped when the stored flag is empty and the
        /// sequence and week are unchanged, and flagged "A" otherwise. For example, stored flag "",
        /// sequence 3, week "1", confirmed as 3 and "1": no write; confirmed as 4: flagged "A" and
        /// updated.
        /// </summary>
        private bool GravaVisita(MD_DiaVisita diaVisita, int sequencia)
        {
            diaVisita.Sequencia = sequencia;
            // A negative position (nothing selected) is stored as "0"; otherwise the position is
            // stored as text, so 2 becomes "2".
            diaVisita.IdfSemana = spn_semana.SelectedItemPosition < 0 ? "0" : spn_semana.SelectedItemPosition.ToString();

            if (diaVisita.IsEmpty)
            {
                diaVisita.IdfIAE = "I";
                if (diaVisita.Insert() <= 0)
                {
                    Ldx_AlertDialog.Erro("Erro ao incluir os dados do dia " + diaVisita.IdfDia + "!", this);
                    return false;
                }
            }
            else
            {
                if (diaVisita.IdfIAE != "I")
                {
                    // A fresh read is needed because the in-memory record already holds the new
                    // sequence and week set at the top of this method.
                    var oldDiaVisita = new MD_DiaVisita(diaVisita.CodCliente, diaVisita.CodEquipe, diaVisita.IdfDia);
                    // A row flagged "E" or "A" never passes the empty-flag test, so re-checking a
                    // removed day always writes it back as "A".
                    if (oldDiaVisita.IdfIAE == "" && oldDiaVisita.Sequencia == diaVisita.Sequencia && oldDiaVisita.IdfSemana == diaVisita.IdfSemana)
                    {
                        return true;
                    }
                    else
                    {
                        diaVisita.IdfIAE = "A";
                    }
                }

                // Insert and Update signal failure with a result of zero or less; the error names
                // the day by IdfDia, and returning false makes Confirmar stop.
                if (diaVisita.Update() <= 0)
                {
                    Ldx_AlertDialog.Erro("Erro ao editar os dados do dia " + diaVisita.IdfDia + "!", this);
                    return false;
                }
            }

            return true; 
        }

        /// <summary>
        /// Days with no stored row need nothing. A row still flagged "I" is deleted outright; any
        /// other row is kept and flagged "E" through Update, which makes it load as unchecked.
        /// Returns false after an error when the write returns zero or less.
        /// </summary>
        private bool DeletaVisita(MD_DiaVisita diaVisita)
        {
            if (!diaVisita.IsEmpty)
            {
                if (diaVisita.IdfIAE == "I")
                {
                    if (diaVisita.Delete() <= 0)
                    {
                        Ldx_AlertDialog.Erro("Erro ao deletar os dados do dia " + diaVisita.IdfDia + "!", this);
                        return false;
                    }
                }
                else
                {
                    diaVisita.IdfIAE = "E";
                    if (diaVisita.Update() <= 0)
                    {
                        Ldx_AlertDialog.Erro("Erro ao editar os dados do dia " + diaVisita.IdfDia + "!", this);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unchecking also empties the field, so a day that is checked again starts blank and
        /// ValidaCampos requires a new sequence before confirming.
        /// </summary>
        private void ControlaHabilitacaoCampo(CheckBox ckb_temp, EditText edv_temp)
        {
            if (ckb_temp.Checked)
            {
                edv_temp.Enabled = true;
                edv_temp.RequestFocus();
            }
            else
            {
                edv_temp.Enabled = false;
                edv_temp.Text = "";
            }
        }
    }
}
