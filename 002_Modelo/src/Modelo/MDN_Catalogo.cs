using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Descrição: Manipulação da Classe Catálogo
    // ---------------------------------------------------------------------------------
    public abstract class MDN_Catalogo : ModelBase
    {
        /// <summary>
        /// The order code that scopes the wish-list rows in TMVSITEDESEJO.
        /// </summary>
        public String CodPedido;

        public MDN_Catalogo(string codPedido)
            : base(Persistencia.Conexao.Connection)
        {
            CodPedido = codPedido;
        }

        // Descrição: Seleciona os Produtos do Catalogo
        public abstract Ldx_DbDataTable SelecionaProdutos(ENN_TipoBuscaCatalogo tipoBusca, string textoBusca);

        // Descrição: Seleciona os Produtos do Pedido
        public abstract Ldx_DbDataTable SelecionaProdutosDesejados();

        // Descrição: Seleciona os Grupos
        public abstract Ldx_DbDataTable SelecionaGruposProdutos();

        // Descrição: Busca o CodMW da imagem a ser exibida na tela
        public abstract string EncontraImagemProdutoCatalogo(string codProduto, string codDerivacao);

        // Descrição: Busca o CodMW da imagem a ser exibida na tela de Itens do Pedido
        public abstract string EncontraImagemProdutoDesejado(string codProduto, string codDerivacao);

        // Descrição: Obtem a Mascara do Produto
        public abstract string ObtemMascaraProduto(string codProduto, string codDerivacao);

        // Descrição: Verifica se existe o Pedido na TMVSPEDVDA
        public abstract bool PedidoExiste();

        // Descrição: Descrição Técnico do Produto
        public abstract string DescricaoTecnica(string codProduto, string codDerivacao);

        public abstract bool VerificaExibeQtdUnidPadrao(string codProd, string codDeriv);

        public abstract decimal CalculaQtdUnidadePadrao(string codProd, string codDeriv, string unidSelecionada, decimal qtdSelecionada);

        public abstract string SelecionaUnidadePadraoProduto(string codProd, string codDeriv);

        public abstract bool VerificaExibeQuantidadeUnidade();

        public abstract Ldx_DbDataTable SelecionaUnidadesProduto(string codProd, string codDeriv);

        // -- Métodos específicos do Catálogo Desejados
        // Adiciona o itens na lista de Desejados
        public void AdicionaRemoveDesejado(MDN_CatalogoItem item, bool desejado, string descProduto, ref Ldx_DbDataTable DTPRODUTOS)
        {
            // Adiciona desejado
            if (desejado && item.IsEmpty)
            {
                // A new GUID is assigned only when the item has no stored row yet.
                item.CodMW = Guid.NewGuid().ToString().Trim();
                item.Insert();
            }
            else if (!desejado)
            {
                // Reached only when the item is unmarked; marking an existing item again keeps
                // its stored row, matching the screen flag below.
                item.Delete();
            }

            // Atualiza da Data Table em tela
            string filtro = DTPRODUTOS.Filtro;
            // The filter is cleared before Locate and restored afterwards, so rows hidden by the
            // current filter can still be found and updated.
            if (filtro != "")
                DTPRODUTOS.Filter("");

            if (DTPRODUTOS.Locate("CDPROD = '" + item.CodProduto + "' AND CDDRV = '" + item.CodDerivacao + "'"))
            {
                DTPRODUTOS.Edit();
                // The flag is stored as text, "1" or "0".
                DTPRODUTOS.FieldByName("IDFDESEJADO").AsString = (desejado ? "1" : "0");
                DTPRODUTOS.Post();
            }

            if (filtro != "")
                DTPRODUTOS.Filter(filtro);
        }

        /// <summary>
        /// Remove todos os produtos inseridos como desejado
        /// </summary>
        public void RemoverTodosDesejados()
        {
            // A null CodPedido becomes an empty code, and quotes are doubled so the value stays
            // inside the SQL literal.
            Persistencia.Conexao.Connection.Execute("DELETE FROM TMVSITEDESEJO WHERE CDPED = '" + (CodPedido ?? "").Replace("'", "''") + "'");
        }
    }
}
