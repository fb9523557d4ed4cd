using System;
using System.Collections.Generic;
using System.Landix;
using System.Data;
using Persistencia;
using static Persistencia.Conexao;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        /// <summary>
        /// Ties the item row (matched by order, product and derivation) to the campaign and
        /// campaign element. It zeroes the promotion flags, the range numbers and the five
        /// individual discount percents, and sets both the applied (PCDSAC) and maximum (PCDSMX)
        /// discount to elQtd.PercDescMax. Table, sale and total values are written with ToString
        /// and a comma turned into a dot, so that under a comma-decimal culture 12,5 becomes the
        /// SQL literal 12.5.
        /// </summary>
        private static bool AtualizaItemPedidoCampanhaDesconto(MD_PedidoItemMD1 item, MD_CampanhaDescontoQuantidade elQtd)
        {
            string sqlUpdate = @" UPDATE TMVSITE SET " +
                               "   CDCAMP = '" + TrataAspas(item.CampanhaDesconto.Codigo) + @"', " +
                               "   CDELEM = '" + TrataAspas(item.ElementoCampanha.Codigo) + @"', " +
                               "   IDPROM = '0', " +
                               "   IDDCQT = '0', " +
                               "   NRININ = 0,  " +
                               "   NRFIIN = 0,  " +
                               "   PCDSAC = " + Connection.DecimalToPadrao(elQtd.PercDescMax) + @",  " +
                               "   PCDSMX = " + Connection.DecimalToPadrao(elQtd.PercDescMax) + @",  " +
                               "   PCDCI1 = 0, " +
                               "   PCDCI2 = 0, " +
                               "   PCDCI3 = 0, " +
                               "   PCDCI4 = 0, " +
                               "   PCDCI5 = 0, " +
                               "   PCDSSG = 0, " +
                               "   VLTBDC = " + item.VlrTabela.ToString().Replace(',', '.') + @", " +
                               "   VLDBCD = 0, " +
                               "   VLVEND = " + item.VlrVenda.ToString().Replace(',', '.') + @", " +
                               "   VLTOT = " + item.VlrTotal.ToString().Replace(',', '.') + @"  " +
                               "WHERE CDPED = '" + TrataAspas(item.Pedido.Codigo) + @"' " +
                               "       AND CDPROD  = '" + TrataAspas(item.Produto.Codigo) + @"' " +
                               "       AND CDDRV   = '" + TrataAspas(item.CodDerivacao) + @"' ";

            // Any non-negative row count counts as success, so an UPDATE that matched no item row
            // still returns true.
            return (Connection.Execute(sqlUpdate) >= 0);
        }

        /// <summary>
        /// Returns the largest of the applicable minimum order values. Example with profile flag
        /// "1": team 100 and payment form 150 gives 150. In the other mode, a condition value of
        /// 200 against a form value of 150 gives the larger of the team value and 200. When the
        /// condition value equals the form value, the else path is taken.
        /// </summary>
        public decimal ValorMinimoParaFechamento()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1") //Maior valor entre forma e equipe
            {
                if (Equipe.VlrPedMin > FormaPagamento.VlrMinimoPedido)
                {
                    return Equipe.VlrPedMin;
                }

                return FormaPagamento.VlrMinimoPedido;
            }
            else     //Maior valor entre forma da condição, condição e equipe
            {
                if (CondicaoPagamento.VlrMinimoPedido > FormaPagamento.VlrMinimoPedido)
                {
                    if (Equipe.VlrPedMin > CondicaoPagamento.VlrMinimoPedido)
                    {
                        return Equipe.VlrPedMin;
                    }

                    return CondicaoPagamento.VlrMinimoPedido;
                }
                else
                {
                    // The condition can override the payment form even when its own minimum is not
                    // higher. Example: condition 50, form 80, team 60 gives 60 when overriding and
                    // 80 when not.
                    if (CondicaoPagamento.IdfSuprimeFormaPag)
                    {
                        if (Equipe.VlrPedMin > CondicaoPagamento.VlrMinimoPedido)
                        {
                            return Equipe.VlrPedMin;
                        }

                        return CondicaoPagamento.VlrMinimoPedido;
                    }
                    else
                    {
                        if (Equipe.VlrPedMin > FormaPagamento.VlrMinimoPedido)
                        {
                            return Equipe.VlrPedMin;
                        }

                        return FormaPagamento.VlrMinimoPedido;
                    }
                }
            }
        }

        /// <summary>
        /// A condition weight minimum of zero or less turns the check off. Otherwise PesoTotal runs
        /// a fresh query, and a weight equal to the minimum does not count as below it.
        /// </summary>
        public bool PesoTotalAbaixoPesoMinimo()
        {
            if (CondicaoPagamento.PesoMinimo <= 0)
            {
                return false;
            }

            if (this.PesoTotal() < CondicaoPagamento.PesoMinimo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts the joined item rows per product group that has a distinct-item minimum (QTMIDP
        /// &gt; 0). Each group under its minimum is then classified. A group for which
        /// VerificaItensGrupoSemQtd returns more than 0 blocks: the method returns true with a
        /// message for that group only. Any other group is only collected as a warning. msgErro is
        /// always reset. dtGrupos is replaced only when warnings exist and no group blocked.
        /// </summary>
        public bool NroMinimoItensDoGrupoAbaixoMinimo(ref string msgErro, ref Ldx_DbDataTable dtGrupos)
        {
            bool abaixoMinimo = false;
            msgErro = "";

            List<string> descGrupos = new List<string>();
            List<string> qtdMin = new List<string>();

            string strSelect = @"SELECT    GRUP.CDGRPR AS CDGRPR,    GRUP.DSGRPR AS DSGRPR,    GRUP.QTMIDP AS QTMIDP,    COUNT(PROD.CDPROD) AS QTDVENDIDA " + 
                               "FROM    " + 
                                 "TMVSITE ITE    " + 
                                 "INNER JOIN TMVOPROD PROD    " + 
                                 "ON (PROD.CDPROD = ITE.CDPROD        " + 
                                     "AND PROD.CDDRV = ITE.CDDRV) " +
                                 (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ?
                                    "      INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD          " +
                                    "      ON (ASSGRPRPROD.CDPROD = PROD.CDPROD AND ASSGRPRPROD.CDDRV = PROD.CDDRV )       " +
                                    "      INNER JOIN TMVOGRPROD GRUP          " + 
                                    "      ON (GRUP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRUP.CDFORN = ASSGRPRPROD.CDFORN AND GRUP.CDFAM = ASSGRPRPROD.CDFAM ) "
                                    :
                                    "      INNER JOIN TMVOGRPROD GRUP " +
                                    "      ON (GRUP.CDGRPR = PROD.CDGRPR AND GRUP.CDFORN = PROD.CDFORN AND GRUP.CDFAM = PROD.CDFAM ) "
                                    ) +
                                "WHERE    " +
                                    "ITE.CDPED  = '" + TrataAspas(this.Codigo) + @"'    " +
                                    "AND GRUP.QTMIDP > 0 " +
                                "GROUP BY    " +
                                    "GRUP.CDGRPR, GRUP.CDFORN, GRUP.CDFAM, GRUP.DSGRPR, GRUP.QTMIDP ";

            Ldx_DbDataTable dt = Connection.SelectTable(strSelect);

            if (dt.RecordCount > 0)
            {
                dt.First();

                do
                {
                    // The group needs a look only when its count is strictly below its minimum.
                    // Example: 2 sold against a minimum of 3 qualifies, and 3 against 3 does not.
                    if (dt.FieldByName("QTDVENDIDA").AsInteger < dt.FieldByName("QTMIDP").AsInteger)
                    {
                        // VerificaItensGrupoSemQtd returns 1 unless both parameters it checks are
                        // on. With either parameter off, every group below its minimum therefore
                        // blocks.
                        if (VerificaItensGrupoSemQtd(dt.FieldByName("CDGRPR").AsString) > 0)
                        {
                            abaixoMinimo = true;

                            if (this.IdfComplemento)
                            {
                                msgErro = "A quantidade de itens distintos do grupo de produtos " + dt.FieldByName("DSGRPR").AsString + " não foi atendida!" + Environment.NewLine + Environment.NewLine + "Complemento do pedido permitido!";
                                // The first blocking group ends the scan. Warnings collected
                                // before it are dropped, because the summary below runs only when
                                // nothing blocked.
                                break;
                            }
                            else
                            {
                                msgErro = "Deve(m) ser negociado(s) pelo menos " + dt.FieldByName("QTMIDP").AsString + " item(ns) distinto(s) do grupo de produtos " + dt.FieldByName("DSGRPR").AsString + " para o fechamento do pedido!" + Environment.NewLine + Environment.NewLine + "Fechamento não permitido!";
                                break;
                            }
                        }
                        else
                        {
                            descGrupos.Add(dt.FieldByName("DSGRPR").AsString);
                            qtdMin.Add(dt.FieldByName("QTMIDP").AsString);
                            abaixoMinimo = false;
                        }
                    }
                }
                while (dt.Next());
            }

            dt.Dispose();

            // Builds one message listing every warned group and a matching table for the caller.
            // The complement wording omits the quantities.
            if (!abaixoMinimo && descGrupos.Count > 0)
            {
                if (this.IdfComplemento)
                {
                    msgErro = "A quantidade de itens distintos não foi atendida:";
                }
                else
                {
                    msgErro = "Deve(m) ser negociado(s) pelo menos: ";
                }

                // strSelect is reused here to build a query of literal rows, one per warned group,
                // with no table involved.
                strSelect = "";

                for (int i = 0; i < descGrupos.Count; i++)
                {
                    if (this.IdfComplemento)
                    {
                        msgErro += Environment.NewLine + "no grupo de produtos " + descGrupos[i];
                    }
                    else
                    {
                        msgErro += Environment.NewLine + qtdMin[i] + " item(ns) distinto(s) do grupo de produtos " + descGrupos[i];
                    }

                    // Example: groups A (min 3) and B (min 2) give " SELECT '3' AS QTD, 'A' AS
                    // GRUP  UNION ALL  SELECT '2' AS QTD, 'B' AS GRUP ".
                    strSelect += @" SELECT '" + TrataAspas(qtdMin[i]) + @"' AS QTD, '" + TrataAspas(descGrupos[i]) + @"' AS GRUP ";
                    // UNION ALL is added only between entries, never after the last one.
                    if (i < (descGrupos.Count - 1))
                    {
                        strSelect += " UNION ALL ";
                    }
                }

                if (this.IdfComplemento)
                {
                    msgErro += Environment.NewLine + Environment.NewLine + "Complemento do pedido permitido!";
                }
                else
                {
                    msgErro += Environment.NewLine + Environment.NewLine + "Fechamento permitido!";
                }

                // The caller receives a new table through dtGrupos and is left to dispose it.
                dtGrupos = Connection.SelectTable(strSelect);
            }

            return abaixoMinimo;
        }

        /// <summary>
        /// Decides whether a group below its minimum should block. With both parameters on, it
        /// counts the order's items in the given group that belong to no group with QTMIDP = 0. A
        /// result of 0 means every such item also sits in a group with no minimum, and the caller
        /// then only warns.
        /// </summary>
        public int VerificaItensGrupoSemQtd(string codGrupProd)
        {
            string strSelect = "";
            // The default of 1 means "block". It stays in place when the parameters are off or the
            // reader comes back empty.
            int qtdItensSemMinimo = 1;

            if (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr && MDN_GlobalVars.ParametrosPerfil.IdfPermiteFechPedSemQtdMin)
            {
                strSelect = @"SELECT    
                                COUNT(PROD.CDPROD) AS QTDPROD
                            FROM    TMVSITE ITE    
                                INNER JOIN TMVOPROD PROD    
                                    ON (PROD.CDPROD = ITE.CDPROD        
                                            AND PROD.CDDRV = ITE.CDDRV)
                                INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD    
                                    ON (ASSGRPRPROD.CDPROD = PROD.CDPROD AND ASSGRPRPROD.CDDRV = PROD.CDDRV )
                                INNER JOIN TMVOGRPROD GRUP    
                                    ON (GRUP.CDGRPR = ASSGRPRPROD.CDGRPR AND GRUP.CDFORN = ASSGRPRPROD.CDFORN AND GRUP.CDFAM = ASSGRPRPROD.CDFAM AND GRUP.CDGRPR = '" + TrataAspas(codGrupProd) + @"') 
                            WHERE    
                                ITE.CDPED  = '" + TrataAspas(this.Codigo) + @"'    
                                AND NOT EXISTS  ( SELECT 1  
                                                    FROM    TMVSITE ITE_SUB    
                                                        INNER JOIN TMVOPROD PROD_SUB    
                                                            ON (PROD_SUB.CDPROD = ITE_SUB.CDPROD        
                                                                    AND PROD_SUB.CDDRV = ITE_SUB.CDDRV)    
                                                        INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD_SUB    
                                                            ON (ASSGRPRPROD_SUB.CDPROD = PROD_SUB.CDPROD AND ASSGRPRPROD_SUB.CDDRV = PROD_SUB.CDDRV )    
                                                        INNER JOIN TMVOGRPROD GRUP_SUB    
                                                            ON (GRUP_SUB.CDGRPR = ASSGRPRPROD_SUB.CDGRPR AND GRUP_SUB.CDFORN = ASSGRPRPROD_SUB.CDFORN AND GRUP_SUB.CDFAM = ASSGRPRPROD_SUB.CDFAM)
                                                    WHERE    
                                                        ITE_SUB.CDPED  = '" + TrataAspas(this.Codigo) + @"'    
                                                        AND PROD_SUB.CDPROD = PROD.CDPROD    
                                                        AND PROD_SUB.CDDRV = PROD.CDDRV    
                                                        AND GRUP_SUB.QTMIDP = 0 ) ";

                Ldx_DbDataReader dr = Connection.SelectReader(strSelect);

                if (!dr.IsEmpty)
                {
                    qtdItensSemMinimo = dr.FieldByName("QTDPROD").AsInteger;
                }

                dr.Close();
                dr.Dispose();
            }

            return qtdItensSemMinimo;
        }

        /// <summary>
        /// Sums weight × quantity over every item of the order, converting through the item's
        /// alternate unit. A null or empty product weight counts as 0. When the item's unit equals
        /// the product's unit, the factor is 1 with type '0'. Otherwise the factor and its type
        /// come from TMVOUNDALT, and the factor defaults to 1 when no row exists.
        /// </summary>
        public decimal PesoTotal()
        {
            decimal pesoTotal = 0;

            String strSelect = @" SELECT (CASE WHEN PR.QTPESO IS NULL OR PR.QTPESO = '' THEN 0 ELSE PR.QTPESO END) AS PESO,
                                         (CASE WHEN PR.DSUNID = IT.DSUNID THEN 1
                                               ELSE COALESCE(UN.VLFTCV,1)
                                          END) AS FATOR,
                                         (CASE WHEN PR.DSUNID = IT.DSUNID THEN '0'
                                               ELSE UN.IDTPCV
                                          END) AS IDFATOR,
                                         IT.QTDVND AS QTDNEG
                                  FROM TMVSITE IT 
                                      INNER JOIN TMVOPROD PR
                                          ON (PR.CDPROD = IT.CDPROD AND
                                              PR.CDDRV  = IT.CDDRV)
                                      LEFT JOIN TMVOUNDALT UN 
                                          ON (UN.CDPROD = IT.CDPROD AND 
                                             UN.CDDRV  = IT.CDDRV  AND 
                                             UN.DSUNID = IT.DSUNID)
                                  WHERE IT.CDPED  = '" + TrataAspas(Codigo) + "' ";

            Ldx_DbDataTable dt = Connection.SelectTable(strSelect);

            if (!dt.IsEmpty)
            {
                do
                {
                    // Type "0" multiplies by the factor and anything else divides. Example: weight
                    // 2, factor 12, quantity 3 gives 72 when multiplying and 0.5 when dividing.
                    // With factor 1 both branches agree (2 × 1 × 3 = 6).
                    if (dt.FieldByName("IDFATOR").AsString == "0")
                    {
                        pesoTotal += dt.FieldByName("PESO").AsDecimal * dt.FieldByName("FATOR").AsDecimal * dt.FieldByName("QTDNEG").AsDecimal;
                    }
                    else
                    {
                        pesoTotal += dt.FieldByName("PESO").AsDecimal / dt.FieldByName("FATOR").AsDecimal * dt.FieldByName("QTDNEG").AsDecimal;
                    }
                }
                while (dt.Next());
            }

            dt.Dispose();

            return pesoTotal;
        }

        /// <summary>
        /// Sets the header freight from the carrier/region weight table. VlrFrete is zeroed first.
        /// When no row exists for the carrier and the client's region, the zero stays in memory
        /// only: Update is not called and the items are left alone. Only the first row read is
        /// used.
        /// </summary>
        public void CalculaFreteCIFPorPeso()
        {
            VlrFrete = 0.000M;

            string strSelect = @" SELECT PSLIFM,
                                         VLFRMN,
                                         VLKG 
                                  FROM TMVOFRETEKG
                                  WHERE CDTRAN  = '" + TrataAspas(Transportadora.Codigo) + @"'
                                        AND CDREG  = '" + TrataAspas(Cliente.CodRegiao) + @"' ";

            Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
            // The weight is computed once and used in both branches below.
            decimal pesoTotalPedido = this.PesoTotal();

            if (!dr.IsEmpty)
            {
                //Peso total inferior ao peso inicial da faixa?
                if (pesoTotalPedido <= dr.FieldByName("PSLIFM").AsDecimal)
                {
                    VlrFrete = dr.FieldByName("VLFRMN").AsDecimal;
                }
                else
                {
                    // Above the band start, the excess weight is charged per kg on top of the
                    // minimum. Example: start 100, minimum 50, 0.4 per kg and 130 kg give 50 + 30
                    // × 0.4 = 62.
                    VlrFrete = dr.FieldByName("VLFRMN").AsDecimal + (pesoTotalPedido - dr.FieldByName("PSLIFM").AsDecimal) * dr.FieldByName("VLKG").AsDecimal;
                }

                // The header is saved with the new freight before CalculaFreteItem runs for this
                // order's code.
                this.Update();

                MD_PedidoItemMD1.CalculaFreteItem(Codigo);
            }

            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// Zeroes the freight column (VRFRIT) on every item row of this order. The header VlrFrete
        /// is left untouched.
        /// </summary>
        public void ZeraValorFreteItens()
        {
            string strSelect = @" UPDATE TMVSITE 
                                  SET VRFRIT = 0
                                  WHERE CDPED = '" + TrataAspas(Codigo) + "' ";

            Connection.Execute(strSelect);
        }

        /// <summary>
        /// Reads only the product/derivation keys, builds a MD_PedidoItemMD1 for each one, and
        /// calls Update after both recalculations so a single save stores IPI and ST together.
        /// </summary>
        public void AtualizaValorIPIeSTItens()
        {
            string strSelect = @" SELECT CDPROD,
                                         CDDRV
                                  FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(Codigo) + @"' ";

            Ldx_DbDataTable dr = Connection.SelectTable(strSelect);
            // Every item row is loaded in turn, so IPI and ST are recalculated and saved for
            // each item of the order.
            if (!dr.IsEmpty)
            {
                do
                {
                MD_PedidoItemMD1 itemPedido = new MD_PedidoItemMD1(this,
                                                                   dr.FieldByName("CDPROD").AsString,
                                                                   dr.FieldByName("CDDRV").AsString,
                                                                   false,
                                                                   string.Empty);
                itemPedido.AtualizaValorIPI();
                itemPedido.AtualizaValorST();
                itemPedido.Update();
                }
                while (dr.Next());
            }

            dr.Dispose();
        }

        /// <summary>
        /// Retorna o cds dos produtos sugeridos e não negociados.
        /// </summary>
        /// <returns></returns>
        public Ldx_DbDataTable SelecionaProdutosSugeridosNaoNegociados()
        {
            // IDFEXC and IDFNEG come from the LEFT JOINs below. The WHERE clause keeps only rows
            // where both are '0': the product is not excluded for the team and is not already on
            // this order. The product must also be suggested (IDSUG '1') and must not have IDINTV
            // '1'.
            String strSelect = @" SELECT PRO.CDPROD AS CDPROD,
                                         PRO.DSITEM AS DSITEM,
                                         PRO.DSDRV  AS DSDRV,
                                         (CASE WHEN EXC.CDPROD IS NULL THEN '0' ELSE '1' END) IDFEXC,
                                         (CASE WHEN ITE.CDPROD IS NULL THEN '0' ELSE '1' END) IDFNEG 
                                  FROM TMVOPROD PRO ";

            // && binds tighter than ||, so the price-book join is skipped only when the table type
            // is "3" or "6" and selection is per item. When joined, type "5" accepts any table
            // linked to the client. Other types use the order's table. In every case the price in
            // the column named by DesColunaPrecos must be above 0.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" &&
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6" ||
                MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)
            {
                strSelect += @" INNER JOIN TMVOLIVRO LIV 
                                    ON (LIV.CDPROD = PRO.CDPROD AND 
                                        LIV.CDDRV  = PRO.CDDRV  AND" +

                                        (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" ?
                                        " LIV.CDTAB IN (SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = '" + TrataAspas(Cliente.Codigo) + @"') AND "
                                        :
                                        " LIV.CDTAB = '" + TrataAspas(CodTabelaPreco) + @"' AND "
                                        ) +
                                        
                                        " LIV." + this.DesColunaPrecos + " > 0) ";
            }

            // Restricts to products enabled for the order's branch, either for this team or for
            // team '0'.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                strSelect += @" INNER JOIN TMVOFILIPROD FIL 
                                    ON (FIL.CDPROD = PRO.CDPROD AND 
                                        FIL.CDDRV  = PRO.CDDRV  AND 
                                        FIL.CDFILI = '" + TrataAspas(Filial.Codigo) + @"' AND 
                                        (FIL.CDEQP = '" + TrataAspas(Equipe.Codigo) + "' OR FIL.CDEQP = '0'))";
            }

            // The seller-product INNER JOIN is added only when the global filter is on and the
            // logged user's team is a supervisor. It then limits the result to products assigned
            // to the order's team.
            strSelect += @" LEFT JOIN TMVOEXCPROD EXC
                                ON (EXC.CDPROD = PRO.CDPROD AND
                                    EXC.CDDRV  = PRO.CDDRV  AND
                                    EXC.CDEQP  = '" + TrataAspas(Equipe.Codigo) + @"')
                            LEFT JOIN TMVSITE ITE
                                ON (ITE.CDPROD = PRO.CDPROD AND
                                    ITE.CDDRV  = PRO.CDDRV  AND
                                    ITE.CDPED  = '" + TrataAspas(Codigo) + "') " +
                            (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                                @" INNER JOIN TMVOPRODVEND PVN
                                    ON (PVN.CDPROD = PRO.CDPROD AND
                                        PVN.CDDRV  = PRO.CDDRV  AND
                                        PVN.CDEQP  = '" + TrataAspas(Equipe.Codigo) + @"') "
                                : "") + 

                                @" WHERE IDFEXC = '0'
                                    AND IDFNEG = '0'
                                    AND PRO.IDSUG = '1'
                                    AND PRO.IDINTV <> '1' ";

            // Internal-consumption products (DSTPMR 'CI') are hidden only for condition types N or
            // G, and only when the profile flag is on.
            if (CondicaoPagamento.IdfTipo == "N" || CondicaoPagamento.IdfTipo == "G") //Normal ou ganha
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno)
                {
                    strSelect += " AND PRO.DSTPMR <> 'CI' ";
                }
            }

            // With the folder filter and a supervisor user, a product must sit in some folder
            // linked to the order's team.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                strSelect += @"  AND EXISTS ( SELECT 1
                                                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA
                                                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND
                                                      PRO.CDPROD = PRODPASTA.CDPROD AND
                                                      PRO.CDDRV = PRODPASTA.CDDRV AND
                                                      EQPPASTA.CDEQP = '" + TrataAspas(Equipe.Codigo) + @"') ";
            }

            // Products excluded for this client are removed, either one by one here or by supplier
            // in the next clause.
            strSelect += @"  AND NOT EXISTS ( SELECT 1
                                                FROM TMVOEXCCLIPROD EXCCLIPROD
                                                WHERE PRO.CDPROD = EXCCLIPROD.CDPROD AND
                                                      PRO.CDDRV = EXCCLIPROD.CDDRV AND
                                                      EXCCLIPROD.CDCL  = '" + TrataAspas(Cliente.Codigo) + @"') ";

            strSelect += @"  AND NOT EXISTS ( SELECT 1
                                                FROM TMVOEXCCLIFORN EXCCLIFORN
                                                WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND
                                                      EXCCLIFORN.CDCL  = '" + TrataAspas(Cliente.Codigo) + @"') ";
            return Connection.SelectTable(strSelect);
        }

        /// <summary>
        /// Groups the order's items by product group. For each group it totals raw weight ×
        /// quantity, without the alternate-unit conversion that PesoTotal applies. It also totals
        /// the table value and the value after each item's PCDSAC discount. A group whose weight
        /// falls inside a team band in TMVODESCPESO, and whose table value is above 0, is checked
        /// against that band's maximum discount. The first group over its band sets desGrupo and
        /// makes the method return true. Groups with no matching band pass.
        /// </summary>
        public bool PossuiGrupoDescontoForaFaixaPeso(ref string desGrupo)
        {
            Ldx_DbDataTable dt;
            Ldx_DbDataTable dt2;

            bool foraFaixa = false;

            string strSelect = @" SELECT GR.DSGRPR AS DSGRPR,
                                         GR.CDFORN AS CDFORN,
                                         GR.CDFAM AS CDFAM,  
                                         PR.CDGRPR AS CDGRPR,
                                         SUM((CASE WHEN PR.QTPESO IS NULL OR PR.QTPESO = '' THEN 0 ELSE PR.QTPESO END) * IT.QTDVND) AS PESOTOT,
                                         ROUND( SUM(  (IT.VLTAB - (IT.VLTAB * (IT.PCDSAC / 100.0))) *  IT.QTDVND  ), 4) AS VLVEND, 
                                         SUM(IT.VLTAB  * IT.QTDVND) AS VLTAB
                                    FROM TMVSITE IT, TMVOPROD PR, TMVOGRPROD GR
                                  WHERE IT.CDPED  = '" + TrataAspas(Codigo) + @"'
                                    AND IT.CDPROD = PR.CDPROD
                                    AND IT.CDDRV  = PR.CDDRV 
                                    AND PR.CDGRPR = GR.CDGRPR
                                    AND PR.CDFORN = GR.CDFORN 
                                    AND PR.CDFAM  = GR.CDFAM  
                                 GROUP BY PR.CDGRPR ";

            dt = Connection.SelectTable(strSelect);

            if (!dt.IsEmpty)
            {
                do
                {
                    strSelect = @" SELECT PCDSMX   
                                   FROM TMVODESCPESO  
                                  WHERE CDGRPR = '" + TrataAspas(dt.FieldByName("CDGRPR").AsString) + @"' 
                                    AND CDFORN  = '" + TrataAspas(dt.FieldByName("CDFORN").AsString) + @"' 
                                    AND CDFAM   = '" + TrataAspas(dt.FieldByName("CDFAM").AsString) + @"' 
                                    AND CDEQP  = '" + TrataAspas(Equipe.Codigo) + @"' 
                                    AND QTPSMN <= " + new Ldx_Object(dt.FieldByName("PESOTOT").AsDecimal).Coma2Point().AsString + @"
                                    AND QTPSMX >= " + new Ldx_Object(dt.FieldByName("PESOTOT").AsDecimal).Coma2Point().AsString;

                    dt2 = Connection.SelectTable(strSelect);
                    if (!dt2.IsEmpty && dt.FieldByName("VLTAB").AsDecimal > 0)
                    {
                        // Example: table value 1000 and sale value 880 give (1000 − 880) / 1000 ×
                        // 100 = 12%. A band maximum of 10 then puts the group out of range.
                        decimal percDesconto = ((dt.FieldByName("VLTAB").AsDecimal - dt.FieldByName("VLVEND").AsDecimal) / dt.FieldByName("VLTAB").AsDecimal * 100);

                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        {
                            percDesconto = new Ldx_Object(percDesconto).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        }

                        if (percDesconto > dt2.FieldByName("PCDSMX").AsDecimal)
                        {
                            foraFaixa = true;
                            desGrupo = dt.FieldByName("DSGRPR").AsString;
                            // dt2 is disposed here because the break skips the dispose after the
                            // if.
                            dt2.Dispose();

                            break;
                        }
                    }

                    dt2.Dispose();
                }
                while (dt.Next());
            }

            dt.Dispose();

            return foraFaixa;
        }

        /// <summary>
        /// Average discount of the order as a percentage. In PERFIL_VENDEDOR mode the base is table
        /// price × quantity, and the header and seller-commission discounts are subtracted from the
        /// sale value. Example: table 1000, sale 900, header discount 20 and commission 0 give (1 −
        /// 880/1000) × 100 = 12. In the other mode the base is standard price (VLPRPD) × quantity,
        /// with no header deduction: sale 900 against 1000 gives 10. A zero base gives 0.
        /// </summary>
        public decimal DescontoMedio()
        {
            decimal descontoMedio = 0;
            decimal vlrVenda = 0;
            decimal vlrTabela = 0;

            if (MDN_GlobalVars.ParametrosGlobais.IdfTipoValidacaoDescMaximoPedido == EN_TipoValidacaoDescontoMaximoPedido.PERFIL_VENDEDOR)
            {
                string strSelect = @" SELECT ROUND(SUM((VLTAB - (VLTAB * (PCDSAC / 100.0))) * QTDVND), 4) AS VLRVENDA,
                                         SUM(VLTAB * QTDVND) AS VLRTABELA
                                    FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(Codigo) + @"' ";

                Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
                if (!dr.IsEmpty)
                {
                    vlrVenda = dr.FieldByName("VLRVENDA").AsDecimal;
                    vlrTabela = dr.FieldByName("VLRTABELA").AsDecimal;
                }

                dr.Close();
                dr.Dispose();

                if (vlrTabela > 0)
                {
                    descontoMedio = (1 - (vlrVenda - VlrDescontoPePedido - VlrDescontoComissaoVendedor) / vlrTabela) * 100;
                }
            }
            else
            {
                string strSelect = @" SELECT ROUND(SUM((VLTAB - (VLTAB * (PCDSAC / 100.0))) * QTDVND), 4) AS VLRVENDA,
                                         SUM(VLPRPD * QTDVND) AS VLRPRECOPADRAO
                                    FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(Codigo) + @"' ";

                Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
                if (!dr.IsEmpty)
                {
                    vlrVenda = dr.FieldByName("VLRVENDA").AsDecimal;
                    vlrTabela = dr.FieldByName("VLRPRECOPADRAO").AsDecimal;
                }

                dr.Close();
                dr.Dispose();

                if (vlrTabela > 0)
                {
                    descontoMedio = (1 - vlrVenda / vlrTabela) * 100;
                }
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                return new Ldx_Object(descontoMedio).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            return descontoMedio;
        }

        /// <summary>
        /// Maximum order discount for the same mode switch used by DescontoMedio. In
        /// PERFIL_VENDEDOR mode it is the profile value. Otherwise it is the highest PCDSMX among
        /// rows for the order's branch (or no branch) whose order value threshold is at or below
        /// the order's standard-price total, or whose client discount type matches. ORDER BY DESC
        /// with LIMIT 1 picks that maximum. With no row it is 0.
        /// </summary>
        public decimal SelecionaPercentualDescontoMaximoPedido()
        {
            decimal percDescontoMaximo = 0;

            if (MDN_GlobalVars.ParametrosGlobais.IdfTipoValidacaoDescMaximoPedido == EN_TipoValidacaoDescontoMaximoPedido.PERFIL_VENDEDOR)
            {
                percDescontoMaximo = MDN_GlobalVars.ParametrosPerfil.PercDescMaxPedido;
            }
            else
            {
                decimal vlrPrecoPadrao = 0;

                string strSelect = @" SELECT SUM(VLPRPD * QTDVND) AS VLRPRECOPADRAO
                                    FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(Codigo) + @"' ";

                Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
                if (!dr.IsEmpty)
                {
                    vlrPrecoPadrao = dr.FieldByName("VLRPRECOPADRAO").AsDecimal;
                }

                dr.Close();
                dr.Dispose();

                strSelect = @"   SELECT PCDSMX AS PCDSMX
                               FROM TMVODESCPED
                              WHERE (CDFILI = '" + TrataAspas(Filial.Codigo) + @"' OR CDFILI = '' OR CDFILI IS NULL) 
                                AND (VLPED <= " + Connection.DecimalToPadrao(vlrPrecoPadrao) + @" OR IDTPCL = '" + TrataAspas(Cliente.IdfDesconto) + @"')
                             ORDER BY PCDSMX DESC
                              LIMIT 1";

                dr = Connection.SelectReader(strSelect);
                if (!dr.IsEmpty)
                {
                    percDescontoMaximo = dr.FieldByName("PCDSMX").AsDecimal;
                }

                dr.Close();
                dr.Dispose();
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                return new Ldx_Object(percDescontoMaximo).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            return percDescontoMaximo;
        }

        /// <summary>
        /// Lists each item with its product summary and derivation for printing. VLTOT is computed
        /// as quantity × sale price in the query, not read from the item's stored total. An order
        /// with no items yields no rows because of the inner joins.
        /// </summary>
        public Ldx_DbDataTable SelecionaResumoImpressao()
        {
            string strSelect = @" SELECT PRO.DSRESU AS DSRESU,
                                         PRO.DSDRV  AS DSDRV, 
                                         ITE.VLVEND AS VLVEND,
                                         ITE.QTDVND AS QTDVND,
                                         ITE.CDPOCO AS CDPOCO,
                                         (ITE.QTDVND * ITE.VLVEND) AS VLTOT
                                 FROM TMVSCAB CAB
                                        INNER JOIN TMVSITE  ITE ON (CAB.CDPED  = ITE.CDPED) 
                                        INNER JOIN TMVOPROD PRO ON (ITE.CDPROD = PRO.CDPROD AND ITE.CDDRV = PRO.CDDRV)
                                 WHERE CAB.CDPED = '" + TrataAspas(Codigo) + "' ";

            return Connection.SelectTable(strSelect, "TMVSCAB");
        }

        public bool VerificaProdutoNegociado(string codProduto)
        {
            // Matches on the product code alone, so any derivation of the product on this order
            // counts.
            return Connection.Select(" SELECT CDPROD FROM TMVSITE WHERE CDPED = '" + TrataAspas(Codigo) + "' AND CDPROD = '" + TrataAspas(codProduto) + "' ");
        }

        /// <summary>
        /// With the average-term price column enabled and a positive maximum of installments,
        /// condition types B and T drop all terms and use the condition's column. Other types go
        /// through AtualizaColunaPrecoPrazo. The return keeps these branches from falling through
        /// to the plain condition column.
        /// </summary>
        public void AtualizaColunaPrecos()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfColunaPrecoPrazoMedio && MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)
            {
                if ((this.CondicaoPagamento.IdfTipo == "B" || this.CondicaoPagamento.IdfTipo == "T"))
                {
                    RemoveTodosPrazos();
                    AtualizaColunaPrecoCondicao();
                }
                else
                {
                    AtualizaColunaPrecoPrazo();
                }
                return;
            }

            AtualizaColunaPrecoCondicao();
        }

        /// <summary>
        /// The ST-free column is used only for a client that does not calculate ST, with the
        /// profile flag on and a column code from 1 to 8. Example: a code of 9 or 0 falls back to
        /// the condition's regular column.
        /// </summary>
        private void AtualizaColunaPrecoCondicao()
        {
            //Cliente não calcula ST. Utilizar a coluna para ST.
            if (Cliente.IdfCalculaST == false
                && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoClienteSemST == true
                && CondicaoPagamento.CodColunaPrecoClienteSemST > 0
                && CondicaoPagamento.CodColunaPrecoClienteSemST < 9)
            {
                NumColunaPrecos = CondicaoPagamento.CodColunaPrecoClienteSemST;
            }
            else
            {
                NumColunaPrecos = CondicaoPagamento.CodColunaPreco;
            }
        }

        /// <summary>
        /// Sums QTDVND over all item rows as a double, with no unit conversion, so items sold in
        /// different units are added as plain numbers.
        /// </summary>
        public decimal VolumeItensNegociados()
        {
            decimal qtdTotalNegociada = 0;

            string strSelect = @" SELECT SUM(CAST(QTDVND AS DOUBLE)) AS QTDVND
                                  FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(this._codigo) + @"' ";

            Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
            if (!dr.IsEmpty)
            {
                qtdTotalNegociada = dr.FieldByName("QTDVND").AsDecimal;
            }

            dr.Close();
            dr.Dispose();

            return qtdTotalNegociada;
        }

        /// <summary>
        /// Sums the stored item totals (VLTOT) of this order, in the same way VolumeItensNegociados
        /// sums quantities.
        /// </summary>
        public decimal ValorTotalDoPedido()
        {
            decimal vlrTotal = 0;

            string strSelect = @" SELECT SUM(CAST(VLTOT AS DOUBLE)) AS VLTOT
                                  FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(this._codigo) + @"' ";

            Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
            if (!dr.IsEmpty)
            {
                vlrTotal = dr.FieldByName("VLTOT").AsDecimal;
            }

            dr.Close();
            dr.Dispose();

            return vlrTotal;
        }
        
        /// <summary>
        /// Sums the items' accessory expenses (VLDPAC) of this order.
        /// </summary>
        public decimal DespesasAcessoriasItensPedido()
        {
            decimal despAcessorias = 0;

            string strSelect = @" SELECT SUM(CAST(VLDPAC AS DOUBLE)) AS VLDPAC
                                  FROM TMVSITE 
                                  WHERE CDPED = '" + TrataAspas(this._codigo) + @"' ";

            Ldx_DbDataReader dr = Connection.SelectReader(strSelect);
            if (!dr.IsEmpty)
            {
                despAcessorias = dr.FieldByName("VLDPAC").AsDecimal;
            }

            dr.Close();
            dr.Dispose();

            return despAcessorias;
        }

        /// <summary>
        /// When a volume discount band applies to the order, compares the header discount percent
        /// in use with the allowed maximum from ObtemPercDescMaxPePedido. Any difference, higher or
        /// lower, returns true with a message. Example: order 2000 with header discount 100 gives
        /// 5%. Profile 5 + band 2 gives 7, so the method returns true. mensagem is changed only
        /// when true is returned.
        /// </summary>
        public bool ExisteDescontoVolume(ref string mensagem)
        {
            bool retorno = false;

            MD_DescontoVolume dpv = new MD_DescontoVolume(this);

            if (!dpv.IsEmpty)
            {
                decimal percDescontoNoPedido;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                {
                    percDescontoNoPedido = new Ldx_Object(this._vlrDescontoPePedido / this._vlrPedido * 100.00M).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
                else
                {
                    percDescontoNoPedido = (this._vlrDescontoPePedido / this._vlrPedido * 100.00M);
                }

                // ObtemPercDescMaxPePedido builds its own MD_DescontoVolume and rounds under the
                // same mode as above, so equal values compare equal.
                var percDescPermitido = this.ObtemPercDescMaxPePedido();

                if (percDescontoNoPedido != percDescPermitido)
                {
                    retorno = true;
                    mensagem = "Foi atingida uma faixa de desconto por quantidade de produtos negociados no pedido!" + Environment.NewLine +
                        Environment.NewLine +
                        "Percentual máximo do desconto no pé do pedido aumentado em " + new Ldx_Object(dpv.PercDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%.";
                }
            }

            return retorno;
        }
        
        /// <summary>
        /// Profile maximum for the header discount, raised by the volume band percent when one
        /// applies. Example: 5 + 2 = 7.
        /// </summary>
        public decimal ObtemPercDescMaxPePedido()
        {
            decimal percMaxPermitido = MDN_GlobalVars.ParametrosPerfil.PercMaxDescontoPePedido;
            
            MD_DescontoVolume dpv = new MD_DescontoVolume(this);

            if (!dpv.IsEmpty)
            {
                percMaxPermitido = percMaxPermitido + dpv.PercDesconto;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                return new Ldx_Object(percMaxPermitido).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            return percMaxPermitido;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The header table is hidden for types 0, 1, 4 and 5,
        /// for type 2 when the order type is not shown, and for types 3 and 6 unless selection is
        /// per order. Any other combination, such as type 3 with per-order selection or an unlisted
        /// type, shows it.
        /// </summary>
        public bool ExibeTabelaPrecosCabecalho()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "0" ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "1" ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "4" ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "2" && MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido == false ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.PEDIDO ||
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.PEDIDO)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists the order's items whose product average term (NUPRZM) is strictly below the given
        /// one, sorted by description and derivation. Example: with 30, a product at 28 is listed
        /// and one at 30 is not. An empty result means no item falls short.
        /// </summary>
        public Ldx_DbDataTable SelecionaProdutosValidacaoPrazoMedioCondincao(decimal prazoMedio)
        {
            var query = @" SELECT PRO.CDPROD AS CDPROD,
                                  PRO.DSITEM AS DSITEM,
                                  PRO.DSDRV  AS DSDRV, 
                                  PRO.NUPRZM AS NUPRZM
                            FROM TMVSITE ITE
                                INNER JOIN TMVOPROD PRO
                                    ON (PRO.CDPROD = ITE.CDPROD AND 
                                        PRO.CDDRV  = ITE.CDDRV  AND 
                                        PRO.NUPRZM < " + Connection.DecimalToPadrao(prazoMedio) + @")
                           WHERE ITE.CDPED = '" + TrataAspas(this.Codigo) + @"'
                    ORDER BY PRO.DSITEM, PRO.DSDRV ";

            return Connection.SelectTable(query, "TMVSITE");
        }

        /// <summary>
        /// Turns null into an empty string and doubles each single quote so the value can sit
        /// inside a quoted SQL literal. Example: D'água becomes D''água.
        /// </summary>
        private static string TrataAspas(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Convert.ToString turns a null object into an empty string, so both overloads give "" for
        /// null.
        /// </summary>
        private static string TrataAspas(object valor)
        {
            return TrataAspas(Convert.ToString(valor));
        }
    }
}
