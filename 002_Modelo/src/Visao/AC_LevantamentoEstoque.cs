/*
 * Records stock counts for one client's products. The client code arrives as an extra and is used
 * by every query, the delete, and the screens opened from here. CarregaProdutos reruns the product
 * query whenever the group, the supplier or the search text changes. It also reruns on an OK
 * result from the item screen and after the whole count is deleted. Both spinners start on an
 * "all" row, so the first load is unfiltered.
 */
using System;
using System.Data;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Levantamento de estoque no cliente (aberto pelo PAC): produtos filtrados por descrição, grupo
    /// e fornecedor, com a quantidade já levantada; o toque abre AC_LevantamentoEstoqueItem e o menu
    /// mostra o resumo do levantamento.
    /// </summary>
    [Activity(Label = "Levantamento de Estoque", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_LevantamentoEstoque : ACN_Base
    {
        /// <summary>
        /// Key the caller must fill. Without it _codCliente is null, and the delete query falls
        /// back to "".
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_LevantamentoEstoque.INTENT_E_COD_CLIENTE";

        private ListView ltv_produtos;
        private EditText edt_busca;
        private COB_Spinner spn_grupos;
        private COB_Spinner spn_fornecedores;
        private Ldx_DbDataTable _DTPROD;
        private string _codCliente;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _codCliente = Intent.GetStringExtra(INTENT_E_COD_CLIENTE);

            SetContentView(Resource.Layout.LA_AC_LevantamentoEstoque);
            ltv_produtos = GetListView(Resource.Id.ac_levantamentoEstoque_ltv_produtos);
            edt_busca = GetEditText(Resource.Id.ac_levantamentoEstoque_edt_busca);
            spn_grupos = GetCobSpinner(Resource.Id.ac_levantamentoEstoque_spn_grupos);
            spn_fornecedores = GetCobSpinner(Resource.Id.ac_levantamentoEstoque_spn_fornecedores);

            // Os grupos ganham a linha "todos" (código vazio), como os fornecedores (código -1).
            Ldx_DbDataTable grupos = MD_Produto.SelecionaGruposProdutos(MDN_GlobalVars.Usuario.Equipe.Codigo, "0", _codCliente, "", "-1");
            DataRow todos = grupos.DataSource.NewRow();
            todos["CDGRPR"] = "";
            todos["DSGRPR"] = "<Todos os Grupos>";
            grupos.DataSource.Rows.InsertAt(todos, 0);
            spn_grupos.ConfiguraSpinner(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, grupos);
            spn_grupos.SetDisplayColumn("DSGRPR");
            spn_grupos.SetValueColumn("CDGRPR");

            // The supplier table comes from MD_Fornecedor with true. CarregaProdutos treats the
            // "-1" value as no supplier filter.
            spn_fornecedores.ConfiguraSpinner(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, MD_Fornecedor.SelecionaFornecedores(_codCliente, true));
            spn_fornecedores.SetDisplayColumn("DSFORN");
            spn_fornecedores.SetValueColumn("CDFORN");

            // Each change reruns the database query. Unlike the client list, nothing is filtered
            // in memory.
            spn_grupos.ItemSelected += delegate { CarregaProdutos(); };
            spn_fornecedores.ItemSelected += delegate { CarregaProdutos(); };
            edt_busca.AfterTextChanged += delegate { CarregaProdutos(); };
            ltv_produtos.ItemClick += ltv_produtos_ItemClick;

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "");

            CarregaProdutos();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MN_AC_LevantamentoEstoque, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mn_ac_levantamentoEstoque_opt_resumoLevantamento:
                    Intent resumo = new Intent(this, typeof(AC_LevantamentoEstoqueResumo));
                    resumo.PutExtra(AC_LevantamentoEstoqueResumo.INTENT_E_COD_CLIENTE, _codCliente);
                    StartActivity(resumo);
                    return true;
                case Resource.Id.mn_ac_levantamentoEstoque_opt_excluirLevantamento:
                    // Deletes only after the user confirms.
                    Ldx_AlertDialog.Confirmar("Tem certeza que deseja excluir o levantamento de estoque deste cliente?", this, delegate { ExcluiLevantamento(); });
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A quantidade gravada no item volta na lista.
            if (resultCode == Result.Ok)
                CarregaProdutos();
        }

        /// <summary>
        /// Remove os itens levantados no cliente (ainda não descarregados: a descarga os apaga), como
        /// AC_LevantamentoEstoqueItem remove um item.
        /// </summary>
        private void ExcluiLevantamento()
        {
            // Removes every counted item of this client in one statement.
            MD_Cliente.ExecutaSql("DELETE FROM TMVSLVCL WHERE CDCL = :p0", _codCliente ?? "");
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.EXCLUIR, "CLIENTE: " + _codCliente);
            ShowToast("Levantamento excluído com sucesso!", ToastLength.Short);
            // The reload shows the counts now cleared.
            CarregaProdutos();
        }

        private void CarregaProdutos()
        {
            // The "-1" all-suppliers value becomes "" before the query. A group value is passed as
            // it is, so the "all" row sends "".
            string fornecedor = spn_fornecedores.GetSelectedValue();

            // Search text that is null goes in as "". The match is always by description.
            _DTPROD = MD_LevantamentoEstoque.SelecionaProdutos(_codCliente, spn_grupos.GetSelectedValue(), fornecedor == "-1" ? "" : fornecedor, edt_busca.Text ?? "", EN_TipoSelecaoProduto.DESCRICAO);

            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Android.Resource.Layout.SimpleListItem2, _DTPROD);
            adapter.AddCampoLista("DSITEM", Android.Resource.Id.Text1);
            // Products with no count show "" in the second line.
            adapter.AddCampoLista("QTDEST", Android.Resource.Id.Text2, "");
            ltv_produtos.Adapter = adapter;

            ExibeOcultaListaVazia(ltv_produtos, GetTextView(Resource.Id.ac_levantamentoEstoque_txt_listaVazia), _DTPROD.IsEmpty);
        }

        private void ltv_produtos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Positions the cursor on the touched row so its product code can be read.
            _DTPROD.Position = e.Position;

            Intent intent = new Intent(this, typeof(AC_LevantamentoEstoqueItem));
            intent.PutExtra(AC_LevantamentoEstoqueItem.INTENT_E_COD_CLIENTE, _codCliente);
            intent.PutExtra(AC_LevantamentoEstoqueItem.INTENT_ES_COD_PRODUTO, _DTPROD.FieldByName("CDPROD").AsString);
            // The request code is 0, and OnActivityResult reloads on any OK result regardless of
            // the code.
            StartActivityForResult(intent, 0);
        }
    }
}
