/*
 * Supplies catalog data for one order by implementing the MDN_Catalogo members over an
 * MD_PedidoMD1 read by order code from "TMVSCAB". Product searches are delegated to that order
 * object. Desired items, technical texts, SKUs and units are read with SQL built here. Image
 * lookups combine a mask from MD_GlobalVars with the product's SKU and then ask for the first
 * matching image directory. The derivation parameter decides throughout whether the derivation
 * takes part in masks and descriptions.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_Catalogo : MDN_Catalogo
    {
        /// <summary>
        /// The empty order created here is replaced in the constructor by one read with the given
        /// code.
        /// </summary>
        private MD_PedidoMD1 _pedido = new MD_PedidoMD1();

        public MD_Catalogo(string codPedido) : base(codPedido)
        {
            _pedido = new MD_PedidoMD1(codPedido, "TMVSCAB");
        }

        private static string EscapaTexto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        public override bool PedidoExiste()
        {
            // Returns false when no order object is present or when the loaded order reports
            // itself empty.
            return !(_pedido == null || _pedido.IsEmpty);
        }

        public override Ldx_DbDataTable SelecionaProdutos(ENN_TipoBuscaCatalogo tipoBusca, string textoBusca)
        {
            // Only GRUPO passes the search text on; PROMOCAO and NENHUM ignore it. Any other
            // search type falls through to the DESCRICAO selection with an empty text.
            if (tipoBusca == ENN_TipoBuscaCatalogo.PROMOCAO)
            {
                return _pedido.SelecionaProdutos("", EN_TipoSelecaoProduto.PROMOCAO, true, true, EN_EstadoAplicacao.NONE);
            }

            if (tipoBusca == ENN_TipoBuscaCatalogo.NENHUM)
            {
                return _pedido.SelecionaProdutos("", EN_TipoSelecaoProduto.NENHUM, true, true, EN_EstadoAplicacao.NONE);
            }

            if (tipoBusca == ENN_TipoBuscaCatalogo.GRUPO)
            {
                return _pedido.SelecionaProdutos(textoBusca, EN_TipoSelecaoProduto.GRUPO_PRODUTO, true, true, EN_EstadoAplicacao.NONE);
            }

            return _pedido.SelecionaProdutos("", EN_TipoSelecaoProduto.DESCRICAO, true, true, EN_EstadoAplicacao.NONE);
        }

        public override Ldx_DbDataTable SelecionaProdutosDesejados()
        {
            // When the profile enables it, the desired quantity and unit are appended to the
            // description through SQL concatenation.
            string unDes = MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdadeUnidItemDesejado ?
                                " || ' - ' || DES.QTDDES || ' ' || DES.DSUNID " : "";

            string campoDes = MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ?
                                " (PRO.DSITEM || ' - ' || PRO.DSDRV) " : " PRO.DSITEM ";

            // Example with derivation and quantity display both on: item Pen, derivation Blue,
            // quantity 10 in unit BX gives DSPROD "Pen - Blue - 10 BX". This alias also drives the
            // sort order.
            campoDes += unDes + " AS DSPROD ";

            string sql = " SELECT DES.CDPROD AS CDPROD, " +
                        "        DES.CDDRV  AS CDDRV, " +
                        "        DES.IDNEG  AS IDNEG, " +
                        "        DES.IDPROM AS IDPROM, " +
                        "        DES.QTDDES AS QTDDES, " +
                        "        DES.DSUNID AS DSUNID, " + campoDes +
                        "   FROM TMVSITEDESEJO DES " +
                        "      INNER JOIN TMVOPROD PRO " +
                        "         ON (PRO.CDPROD = DES.CDPROD AND " +
                        "             PRO.CDDRV = DES.CDDRV) " +
                        " WHERE DES.CDPED = '" + EscapaTexto(_pedido.Codigo) + "' " +
                        " ORDER BY DSPROD ";

            return Conexao.Connection.SelectTable(sql);
        }

        public override Ldx_DbDataTable SelecionaGruposProdutos()
        {
            // Delegates to MD_Produto with the order's Equipe code and client code. The remaining
            // literal arguments are passed through unchanged.
            return MD_Produto.SelecionaGruposProdutos(false, false, false, false, _pedido.Equipe.Codigo, false, false, "0", false, false, _pedido.Cliente.Codigo, "","-1");
        }

        public override string EncontraImagemProdutoCatalogo(string codProduto, string codDerivacao)
        {
            string mask = "";

            // Derivation use picks the mask overload that takes the derivation code. Both
            // overloads also receive the SKU, so each call runs the extra query in CodigoSKU.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                mask = MD_GlobalVars.ObtemMascaraImagem(codProduto, codDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.CATALOGO, CodigoSKU(codProduto, codDerivacao));
            }
            else
            {
                mask = MD_GlobalVars.ObtemMascaraImagem(codProduto, MD_GlobalVars.EN_TipoMascaraImagem.CATALOGO, CodigoSKU(codProduto, codDerivacao));
            }

            return MDN_GlobalVars.RecuperaDiretorioPrimeiraImagem(mask);
        }

        public override string EncontraImagemProdutoDesejado(string codProduto, string codDerivacao)
        {
            string mask = "";
            // Same steps as the catalog image, using the LISTA mask type instead of CATALOGO.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                mask = MD_GlobalVars.ObtemMascaraImagem(codProduto, codDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, CodigoSKU(codProduto, codDerivacao));
            }
            else
            {
                mask = MD_GlobalVars.ObtemMascaraImagem(codProduto, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, CodigoSKU(codProduto, codDerivacao));
            }

            return MDN_GlobalVars.RecuperaDiretorioPrimeiraImagem(mask);
        }

        public override string ObtemMascaraProduto(string codProduto, string codDerivacao)
        {
            // Returns the PAINEL_IMAGENS mask itself rather than resolving it to an image
            // directory.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                return MD_GlobalVars.ObtemMascaraImagem(codProduto, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, CodigoSKU(codProduto, codDerivacao));
            }
            else
            {
                return MD_GlobalVars.ObtemMascaraImagem(codProduto, codDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, CodigoSKU(codProduto, codDerivacao));
            }
        }

        public override string DescricaoTecnica(string codProduto, string codDerivacao)
        {
            string sql = " SELECT DSTECN " +
                         " FROM TMVODESCTECPROD " +
                         " WHERE CDPROD = '" + EscapaTexto(codProduto) + "' " +
                         "   AND CDDRV = '" + EscapaTexto(codDerivacao) + "' ";
            // The sql variable is reused to carry the result. It holds the first row's DSTECN, or
            // an empty string when the product has no technical description.
            Ldx_DbDataTable dtbDTecn = Conexao.Connection.SelectTable(sql);

            if (!dtbDTecn.IsEmpty)
            {
                sql = dtbDTecn.FieldByName("DSTECN").AsString;
            }
            else
            {
                sql = "";
            }

            dtbDTecn.Dispose();

            return sql;
        }

        /// <summary>
        /// Recomputes IDNEG for every desired item of the order. The flag becomes '1' when TMVSITE
        /// holds an item with the same order, product and derivation, and '0' otherwise, so it
        /// reflects the order's items at the moment of the call.
        /// </summary>
        public static void AtualizaProdutosNegociados(string codPedido)
        {
            //Atualiza flag negociado de todos os itens desejados
            string sql = " UPDATE TMVSITEDESEJO " +
                         "  SET IDNEG = (CASE WHEN (SELECT 1 " +
                         "                         FROM TMVSITE ITE " +
                         "                         WHERE ITE.CDPED  = TMVSITEDESEJO.CDPED " +
                         "                            AND ITE.CDPROD = TMVSITEDESEJO.CDPROD " +
                         "                           AND ITE.CDDRV  = TMVSITEDESEJO.CDDRV) " +
                         "                   THEN '1' " +
                         "                   ELSE '0' " +
                         "               END) " +
                         " WHERE CDPED = '" + EscapaTexto(codPedido) + "' ";

            Conexao.Connection.Execute(sql);
        }

        /// <summary>
        /// Retorna o CodSKU do produto informado
        /// </summary>
        public string CodigoSKU(string codProduto, string codDerivacao)
        {
            // Returns the first row's CDSKU, or an empty string when no product row matches the
            // code and derivation.
            string sql = " SELECT CDSKU " +
                         " FROM TMVOPROD " +
                         " WHERE CDPROD = '" + EscapaTexto(codProduto) + "' " +
                         "   AND CDDRV = '" + EscapaTexto(codDerivacao) + "' ";
            Ldx_DbDataTable dtbSKU = Conexao.Connection.SelectTable(sql);

            if (!dtbSKU.IsEmpty)
            {
                sql = dtbSKU.FieldByName("CDSKU").AsString;

            }
            else
            {
                sql = "";
            }

            dtbSKU.Dispose();

            return sql;
        }

        public override bool VerificaExibeQuantidadeUnidade()
        {
            return MDN_GlobalVars.ParametrosPerfil.IdfExibeQtdadeUnidItemDesejado;
        }

        public override Ldx_DbDataTable SelecionaUnidadesProduto(string codProd, string codDeriv)
        {
            // UNION merges the product's base unit with its alternative units from TMVOUNDALT and
            // removes duplicates, so a unit present in both lists appears once.
            String sql = " SELECT DSUNID " +
                         " FROM TMVOPROD " +
                         " WHERE CDPROD = '" + EscapaTexto(codProd) + "' " +
                         "       AND CDDRV  = '" + EscapaTexto(codDeriv) + "' " +
                         "  UNION  " +
                         " SELECT DSUNID " +
                         " FROM TMVOUNDALT " +
                         " WHERE CDPROD = '" + EscapaTexto(codProd) + "' " +
                         "       AND CDDRV  = '" + EscapaTexto(codDeriv) + "' " +
                        " ORDER BY DSUNID ";

            return Conexao.Connection.SelectTable(sql);
        }

        public override bool VerificaExibeQtdUnidPadrao(string codProd, string codDeriv)
        {
            // Ignores its arguments and returns false for every product. The two members below
            // likewise return 0 and an empty string whatever they receive.
            return false;
        }

        public override decimal CalculaQtdUnidadePadrao(string codProd, string codDeriv, string unidSelecionada, decimal qtdSelecionada)
        {
            return 0;
        }

        public override string SelecionaUnidadePadraoProduto(string codProd, string codDeriv)
        {
            return "";
        }
    }
}
