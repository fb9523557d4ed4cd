/*
 * Holds the order rules and the quote export for MD_PedidoMD1. Insert stamps an off-route flag
 * before delegating to the base class, and a static check counts today's off-route clients against
 * a profile limit. Other checks validate negotiated items before printing, chain three
 * client-restriction checks, and compare the order margin with a minimum taken from a value-range
 * table or the client's praça. The quote export creates the file at CaminhoArquivoOrcamentoPedido
 * and passes one FileStream through the section writers in document order, each appending
 * Windows-1252 bytes and reporting failure through the shared mensagemErro reference. It then
 * builds the e-mail envelope and deletes the HTML file on every outcome.
 */
using System;
using System.Landix;
using System.Data;
using Persistencia;


namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        //PMOPVV-1297 - Abertura de pedido para o cliente fora da rota/visita
        public override int Insert()
        {            
            // The off-route flag is decided from two profile parameters before the record is
            // inserted. It is "0" when neither IdfClienteForaDia nor
            // IdfPermiteConsultaValidaRoteiro is on. Otherwise it is "1" when the client has a
            // visit on the current date and "2" when it does not. The "2" matches the IDFORT
            // filter used by ValidaQuantidadeMaxPedCliForaVisita when it counts today's off-route
            // orders.
            if ((!MDN_GlobalVars.ParametrosPerfil.IdfClienteForaDia) && (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro))
            {
                // With both parameters off, Cliente.PossuiVisita is never called, so no visit
                // lookup happens for this order.
                IdfPedidoForaRota = "0";
            }
            else
            {
                // Verificando se o cliente possui rota na data atual
                if (Cliente.PossuiVisita(DateTime.Now))
                    IdfPedidoForaRota = "1";
                else
                    IdfPedidoForaRota = "2";                
            }

            // The flag is assigned before delegating, and base.Insert's return value is passed
            // back to the caller unchanged.
            return base.Insert();            
        }

        //PMO-1534_opção-para-vendedores-realizarem-pedido-para-cliente-fora-da-visita-e-da-rota
        public static bool ValidaQuantidadeMaxPedCliForaVisita(MD_Cliente cliente)
        {
            //PMO-1579-Implementar restriçoes de pedidos de clientes fora da visita
             //RV02
            string sql = "SELECT " +
                         "   COUNT(1) AS TOTAL FROM " +
                         "   (" +
                         "       SELECT " +
                         "            DISTINCT CDCL " +
                         "        FROM " +
                         "            TMVSCAB " +
                         "        WHERE " +
                         "            IDFORT = '2' AND " +
                         "            IDORCA = '0' AND " +
                         "            DTPED BETWEEN " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + 
                         "                 AND " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59)) +
                         " AND " +
                         "            CDCL <> '" + TextoSql(cliente.Codigo) + "'" +
                         "        UNION" +
                         "        SELECT " +
                         "            DISTINCT MNV.CDCL " +
                         "        FROM " +
                         "            TMVSMNVCL MNV" +
                         "        WHERE " +
                         "            MNV.CDCL <> '" + TextoSql(cliente.Codigo) + "' AND " +
                         "            MNV.CDCL NOT IN" +
                         "                            (SELECT CDCL FROM TMVOVIS WHERE IDDIA = '" + ((int)MD_GlobalVars.DataDiaVisita.DayOfWeek + 1) + "' AND CDCL <> '" + TextoSql(cliente.Codigo) + "'  ";
            // The query built so far counts distinct clients other than the given one, from two
            // sets joined by UNION. One set is clients with a non-quote header (IDORCA = '0')
            // dated today with IDFORT = '2'. The other is clients in TMVSMNVCL that have no
            // TMVOVIS row for the visit weekday. The UNION removes clients present in both sets.
            // The weekday code is DayOfWeek + 1, so Sunday gives '1' and Monday gives '2'. The
            // date range runs from today at 00:00:00 to 23:59:59, both converted by
            // DateTimeToDateTimeUnix.
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
                sql += " AND SEMANA IN ( '0', '" + ((MD_GlobalVars.NumeroSemana(MD_GlobalVars.DataDiaVisita)) % 2 > 0 ? "1" : "2") + "' )) ";
            else
                sql += ")";
            // IDSTS = '0' applies to the TMVSMNVCL branch of the UNION, and the final parenthesis
            // closes the derived table that COUNT(1) reads.
            sql += "           AND MNV.IDSTS = '0'" +
                   "    )";

            // The single row returned holds the count in column TOTAL.
            int quantidadeCliNaoRota = Persistencia.Conexao.Connection.SelectTable(sql).FieldByName("TOTAL").AsInteger;

            // A limit of 0 means no limit, so the check always passes. Otherwise the count must be
            // strictly below the limit. With a limit of 3, two other clients already served
            // off-route pass and three fail. The client being checked is excluded from the count,
            // so a second order for the same client does not count against itself.
            return ((MDN_GlobalVars.ParametrosPerfil.QtdMaxCliAtenderForaRota == 0) ||
                   ((quantidadeCliNaoRota < MDN_GlobalVars.ParametrosPerfil.QtdMaxCliAtenderForaRota)));
        }

       //PMO-1462-Apresentar mensagem de cancelamento do pedido na impressão
        public bool ValidarItensNegociadosImpressao(out string mensagem)
        {
            // The out parameter is cleared first so it is assigned on the success path as well,
            // where it stays empty.
            mensagem = "";
            // PossuiItemNegociado decides the result. The message is filled only when there is
            // nothing to print.
            if (!PossuiItemNegociado())
            {
                mensagem = "Não existem itens negociados para realizar a impressão do pedido!";
                // Returning false tells the caller to show mensagem and skip printing.
                return false;
            }
            // At least one negotiated item exists, so printing may proceed with an empty message.
            return true;
        }

        /*PMO-1850 - Validação cliente Bloqueado/Titulos vendidos/limite de crédito*/
        public EN_ResultadoValidacao ValidaRestricoesClienteAberturaPedido(ref string msg)
        {
            // Three checks run in a fixed order: blocked client, overdue titles, then credit
            // limit. The first result other than VALIDADO is returned at once, and msg keeps
            // whatever that check wrote. Later checks do not run and cannot overwrite it.
            EN_ResultadoValidacao validacao = new EN_ResultadoValidacao();

            //Retornar se o pedido pode ser inserido para o cliente bloqueado, parametro(EN_ResultadoValidacao.RealizarPedidoRestricoes)
            validacao = ValidaAberturaPedidoClienteBloqueado(ref msg);
            // A blocked-client result stops the chain before titles or credit are checked.
            if (validacao != EN_ResultadoValidacao.VALIDADO)
                return validacao;

            //Retornar se o pedido pode ser inserido por existir título vencido, parametro(EN_ResultadoValidacao.RealizarPedidoRestricoes)
            validacao = ValidaAberturaPedidoTitulosVencidos(ref msg);
            // Overdue titles stop the chain before the credit-limit check.
            if (validacao != EN_ResultadoValidacao.VALIDADO)
                return validacao;

            //Retornar se o pedido pode ser inserido, por ultrapassar o limite de crédito do cliente, parametro(EN_ResultadoValidacao.RealizarPedidoRestricoes)
            validacao = ValidaAberturaPedidoLimiteCredito(ref msg);
            // The credit-limit result is returned as is, so the method yields VALIDADO only when
            // all three checks returned it.
            return validacao;
        }

        /*PMOPVV-1407 - Pedido não baixou
         * em alguns casos a tabela de preço não estava sendo atualizada na abertura do pedido*/
        public void AtualizaTabelaPreco(string codTabela)
        {
            // Updates the price table code CDTAB on this order's header row in TMVSCAB, located by
            // the order code.
            string sql = " UPDATE TMVSCAB " +
                         "  SET CDTAB  = '" + TextoSql(codTabela) + "' " +
                         "  WHERE CDPED = '" + TextoSql(Codigo) + "' ";

            // The database is updated first. If Execute throws, the next line does not run and
            // CodTabelaPreco keeps its previous value.
            Persistencia.Conexao.Connection.Execute(sql);
            // Keeps the in-memory property in step with the value just written, so later code in
            // this object sees the new table without reloading.
            CodTabelaPreco = codTabela;
        }

        private Ldx_DbDataTable ListaItensVendidos()
        {
            // Returns one row per item line of this order, joined to the product. Because of the
            // inner join, an item without a matching product and derivation row is not listed.
            // PESO becomes 0 when the product weight is null or empty. When the sold unit equals
            // the product's own unit, FATOR is 1 and IDFATOR is '0'. Otherwise both come from the
            // alternate-unit row, defaulting to 1 and '0' when none exists. ALIQ takes PCALIQ when
            // IDTPPR is '0' and PCALQI otherwise, using the tax row for the client's main state,
            // or 0 without one.
            string sql = "SELECT IT.CDPED " +
                         "       ,IT.CDPROD" +
                         "       ,IT.CDDRV " +
                         "       ,IT.VLVEND" +
                         "       ,IT.QTDVND" +
                         "       ,IT.VLTOT " +
                         "       ,IT.DSUNID" +
                         "       ,IT.DSITEM" +
                         "       ,IT.DSDRV " +
                         "       ,(CASE WHEN PR.QTPESO IS NULL OR PR.QTPESO = '' THEN 0 ELSE PR.QTPESO END) AS PESO" +
                         "       ,(CASE WHEN PR.DSUNID = IT.DSUNID THEN 1 ELSE COALESCE(UN.VLFTCV,1) END) AS FATOR" +
                         "            ,(CASE WHEN PR.DSUNID = IT.DSUNID THEN '0' ELSE COALESCE(UN.IDTPCV,'0') END) AS IDFATOR" +
                         "               ,IT.DSDQTD" +
                         "       ,IT.NRSQIT" +
                         "       ,PR.CDTFPR" +
                         "       ,COALESCE((CASE WHEN PR.IDTPPR = '0' THEN TR.PCALIQ ELSE TR.PCALQI END),0) AS ALIQ" +
                         "       ,IT.VLST" +
                         "       ,PR.DSEEMB" +
                         "       ,PR.IDTPPR " +
                         "   FROM TMVSITE    IT " +
                         "       INNER JOIN              TMVOPROD   PR ON (PR.CDPROD = IT.CDPROD AND PR.CDDRV  = IT.CDDRV) " +
                         "  LEFT  JOIN              TMVOUNDALT UN ON (UN.CDPROD = IT.CDPROD AND UN.CDDRV  = IT.CDDRV AND UN.DSUNID = IT.DSUNID) " +
                         "  LEFT JOIN        TMVOTRIBUT TR ON (PR.CDTFPR = TR.CDTFPR AND TR.CDUF = '" + TextoSql(Cliente.UfPrincipal) + "') " +
                         " WHERE IT.CDPED = " + Codigo;
            // The whole result is returned as a table. The items and totals writers each call this
            // method and dispose the table themselves.
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }
       
        //Regra R38
        //Regra R42
        //Regra 43
        //Regra R46
        /*PMO-1923 - Critica margens */
        public bool ValidaMargemMinimaPrecificacaoPedido(ref string mensagem, ref bool contFechaPedido)
        {
             // The minimum starts at 0. When the query finds no row, it stays 0, so only a
             // negative order margin would fail the comparison below.
             decimal margemMinimaPrecificacao = 0.000M;
            string sql = "";
            //Verifica se a consulta buscará da tabela 'TMVOMARGEMMIN' ou 'PERCENTUAL MÍNIMO' na tabela 'TMVOPRACA'
            if (MDN_GlobalVars.ParametrosPerfil.IdfFormaObtencaoMargemMinima == EN_MargemMinima.TABELA_MARGEM_MIN)
            {
                 // Range mode picks the row whose VLRINI to VLRFIN interval contains the order
                 // value, formatted for SQL by DecimalToPadrao. If several ranges contain it,
                 // ORDER BY PCMINP DESC with LIMIT 1 applies the highest minimum.
                 sql = "   SELECT PCMINP " +
                              "     FROM TMVOMARGEMMIN " +
                              "    WHERE " + Persistencia.Conexao.Connection.DecimalToPadrao(VlrPedido) + " BETWEEN VLRINI AND VLRFIN " +
                              " ORDER BY PCMINP DESC " +
                              "    LIMIT 1";
            }
            else
            {
                // In the other mode, the minimum is the PCMINP of the client's praça, looked up by
                // praça code.
                sql = " SELECT PCMINP " +
                         " FROM TMVOPRACA " +
                         " WHERE CDPRAC = '" + TextoSql(Cliente.Praca.Codigo) + "' ";
            }

            //obtem dados sobre a margem minima
            Ldx_DbDataReader drMargemPrecificacao = Persistencia.Conexao.Connection.SelectReader(sql);

            // PCMINP is read only when the reader has a row. Otherwise the initial 0 is kept.
            if (!drMargemPrecificacao.IsEmpty)
            {
                margemMinimaPrecificacao = drMargemPrecificacao.FieldByName("PCMINP").AsDecimal;
                // The reader is closed and disposed right after the single value is read.
                drMargemPrecificacao.Close();
                drMargemPrecificacao.Dispose();
            }
            
            // The comparison is strict, so a margin equal to the minimum passes. With a minimum of
            // 10, an order margin of 9.5 fails and a margin of 10 passes.
            if(margemMinimaPrecificacao > PerMargemPedido)
            {
                // Setting "1" reports the shortfall but lets the order be closed. The method
                // returns false with contFechaPedido set to true.
                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaMargemMinimaPrecificacao == "1")
                {
                    // Both margins are rounded to two decimals for display. A minimum of 12.345
                    // shows as 12.35, or 12.34 depending on Ldx_Object's rounding rule.
                    mensagem = "Margem Mínima de Precificação não atingida." + "\nMargem do Pedido: " + new Ldx_Object(PerMargemPedido).Round(2).AsDecimal + "%" + "\nMargem Mínima: " + new Ldx_Object(margemMinimaPrecificacao).Round(2).AsDecimal + "%" + "\nFechamento permitido!";
                    contFechaPedido = true;
                    // False here means a warning must be shown. contFechaPedido tells the caller
                    // whether closing may continue afterwards.
                    return false;
                }
               else if (MDN_GlobalVars.ParametrosPerfil.IdfValidaMargemMinimaPrecificacao == "2")
               {
                   // Setting "2" builds the same message but ending with "Fechamento não
                   // permitido!" and blocks closing.
                   mensagem = "Margem Mínima de Precificação não atingida." + "\nMargem do Pedido: " + new Ldx_Object(PerMargemPedido).Round(2).AsDecimal + "%" + "\nMargem Mínima: " + new Ldx_Object(margemMinimaPrecificacao).Round(2).AsDecimal + "%" + "\nFechamento não permitido!";                   
                   // contFechaPedido is false, so the caller must not close the order after
                   // showing the message.
                   contFechaPedido = false;
                    return false;
                }  
            }
            // The method returns true when the margin is met, or when the setting is neither "1"
            // nor "2". In that case mensagem and contFechaPedido are left exactly as the caller
            // passed them.
            return true;
        }

   #region PMO-230 - MONTA LAYOUT ORÇAMENTO PEDIDO E GERA ENVELOPE
        /// <summary>
        /// Método responsável por gerar e criar o arquivo html e envelope de e-mail correspondentes ao orçamento do pedido atual
        /// </summary>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha gerado arquivo html e envelope, flse caso ocorra alguma falha</returns>
        public bool GerarArquivoOrcamentoPedido(ref string mensagemErro)
        {
            // The HTML is written first. If any step fails, the partly written file is deleted and
            // false is returned, with mensagemErro holding the failing step's text.
            if(!OrcamentoPedido_HTML_GerarHtml(ref mensagemErro))
            {
                // Deletion runs even when the file may not have been created. Its own result is
                // ignored, so only the HTML error reaches the caller.
                Ldx_File.Deleta(CaminhoArquivoOrcamentoPedido);
                return false;
            }

            // The envelope is built only from a fully written HTML file. Its result is kept so the
            // file can be removed before returning.
            bool geraEnv = OrcamentoPedido_Envelope_GerarEnvelope(ref mensagemErro);

            // The HTML file is deleted whether or not the envelope succeeded, so the path is not
            // left holding a quote file after this method.
            Ldx_File.Deleta(CaminhoArquivoOrcamentoPedido);

            // The outcome is the envelope step's result, since the HTML step already succeeded on
            // this path.
            return geraEnv;
        }

        /// <summary>
        /// Cria o arquivo html para o orçamento do pedido
        /// </summary>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>caso retorne true, o arquivo houver sido criado, caso false, alguma falha ocorreu</returns>
        private bool OrcamentoPedido_HTML_GerarHtml(ref string mensagemErro)
        {
            System.IO.FileStream streamArquivo;
            // A null stream means the file could not be created, and
            // OrcamentoPedido_HTML_CriaArquivo has already set mensagemErro.
            streamArquivo = OrcamentoPedido_HTML_CriaArquivo(ref mensagemErro);
            if (streamArquivo == null)
                return false;

            // The sections are written in document order. The && chain stops at the first writer
            // that returns false, so later sections are never written and mensagemErro keeps that
            // writer's message. Reordering the calls would reorder the HTML, because every writer
            // appends at the stream's current position.
            if(OrcamentoPedido_HTML_EscreverCabecalhoHtml(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreverCabecalhoPedido(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreverObservacoes(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreverItensPedido(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreverTotais(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreverObservacao(streamArquivo, ref mensagemErro) &&
               OrcamentoPedido_HTML_EscreveRodapeHtml(streamArquivo, ref mensagemErro))
            {
                // The stream is closed before returning true, so the envelope step in
                // GerarArquivoOrcamentoPedido finds a finished file.
                OrcamentoPedido_HTML_FecharStream(streamArquivo);
                return true;
            }
            else
            {
              // The stream is also closed on failure, so the caller can delete the partial file.
              OrcamentoPedido_HTML_FecharStream(streamArquivo);
              return false;
            }
        }

        /// <summary>
        /// Cria o stream para geração do arquivo
        /// </summary>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>retorna o stream que representa o arquivo</returns>
        private System.IO.FileStream OrcamentoPedido_HTML_CriaArquivo(ref string mensagemErro)
        {
            // Any existing file is removed first, because FileMode.CreateNew throws when the
            // target file already exists.
            if (Ldx_File.Existe(CaminhoArquivoOrcamentoPedido))
            {
                // If the old file cannot be removed, creation is not attempted and null is
                // returned with a message for the caller.
                if (!Ldx_File.Deleta(CaminhoArquivoOrcamentoPedido))
                { mensagemErro = "Não foi possível apagar o arquivo de orçamento de pedido existente."; return null; }
            }

            // CreateNew fails if the path exists by this point, or on any I/O or permission error.
            // Every exception is turned into the same message and a null stream.
            try { return new System.IO.FileStream(CaminhoArquivoOrcamentoPedido, System.IO.FileMode.CreateNew); }
            catch (Exception) { mensagemErro = "Não foi possível criar o arquivo de orçamento de pedido."; return null; }
        }

        /// <summary>
        /// Escreve uma string no arquivo usando o stream
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="textoParaEscrever">string a ser escrita</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_Escrever(System.IO.FileStream streamArquivo, string textoParaEscrever, ref string mensagemErro)
        {
            System.Text.Encoding encoding;
            // The encoding is looked up on each call. If the runtime has no Windows-1252 code
            // page, GetEncoding throws and the write reports failure without touching the stream.
            try { encoding = System.Text.Encoding.GetEncoding("Windows-1252"); }
            catch (Exception) { mensagemErro = "Não foi possível carregar o encoder win-1252"; return false; }

            byte[] bytesParaWrite = null;
            // Text is converted with the same code page that the meta tag in the HTML header
            // declares, so accented Portuguese characters such as ç and õ map to single bytes.
            try { bytesParaWrite = encoding.GetBytes(textoParaEscrever); }
            catch (Exception) { mensagemErro = "Não foi possível converter o texto para bytes no encoding win-1252"; }

            // The bytes are appended at the stream's current position. A failed write returns
            // false, which stops the chain in OrcamentoPedido_HTML_GerarHtml.
            try { streamArquivo.Write(bytesParaWrite, 0, bytesParaWrite.Length); return true; }
            catch (Exception) { mensagemErro = "Ocorreu um erro ao escrever no arquivo."; return false; }
        }

        /// <summary>
        /// Escreve no stream a primeira parte do html, composta pelo cabecalho html e style
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_EscreverCabecalhoHtml(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // Opens the document and defines the CSS classes used by later sections. titulos_* set
            // bold text and alignment, borda draws a 1px black border, and zebrada shades odd body
            // rows of the items table. The body tag is left open, and the closing tags are written
            // by a later writer.
            string sHtml = @"<html> " +
                           @"    <head> " +
                           @"        <meta http-equiv=""Content-Type"" content=""text/html;charset=Windows-1252""> " +
                           @"        <title> " +
                           @"            Orçamento do Pedido " + Codigo +
                           @"        </title> " +
                           @"        <style type=""text/css""> " +
                           @"            h3 { " +
                           @"                 margin-top: 5px; " +
                           @"            } " +
                           @"            tr.titulos_esquerda " +
                           @"            { " +
                           @"                font-weight: bold; " +
                           @"                text-align:left; " +
                           @"            } " +
                           @"            td.titulos_direita " +
                           @"            { " +
                           @"                font-weight: bold; " +
                           @"                text-align:right; " +
                           @"            } " +
                           @"            td.titulos_esquerda " +
                           @"            { " +
                           @"                font-weight: bold; " +
                           @"                text-align:left; " +
                           @"            } " +
                           @"            td.titulos_centro " +
                           @"            { " +
                           @"                font-weight: bold; " +
                           @"                text-align:center; " +
                           @"            } " +
                           @"            tr.titulos_centro " +
                           @"            { " +
                           @"                font-weight: bold; " +
                           @"                text-align:center; " +
                           @"            } " +
                           @"            table.borda " +
                           @"            { " +
                           @"                border: 1px solid black; " +
                           @"            } " +
                           @"            div.borda " +
                           @"            { " +
                           @"                border: 1px solid black; " +
                           @"                padding: 5px; " +
                           @"             } " +
                           @"            table.zebrada tbody tr:nth-child(odd) " +
                           @"            { " +
                           @"                background-color: #E9E9E9; " +
                           @"            } " +
                           @"        </style> " +
                           @"    </head> " +
                           @"    <body> " +
                           "\n";

            // The order code appears in the page title, so this section must be written before any
            // other.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro);
        }

        /// <summary>
        /// Escreve no stream o cabeçalho do pedido: empresa, vendedor, cliente, dados do pedido e pagamento.
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_EscreverCabecalhoPedido(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // Starts the outer 1024px bordered table that holds all later sections. The first
            // block shows the company name and the current date, formatted dd/MM/yyyy, which is
            // the generation date. The quote date further down comes from DataPedido. Trade name
            // and CNPJ/CPF cells appear only with ExibeNomeFantasiaCNPJ. The region, city and UF
            // row appears only with ExibeRegiaCidadeUF. City and UF come from the CidadePrincipal
            // object when IdfUtilizaTabCidade is on, and from the plain client fields otherwise.
            string sHtml = @"<table width=""1024px"" align=""center"" border=""0"" cellspacing=""10"" class=""borda""> " +
                           @"  <tr> " +
                           @"      <td> " +
                           @"          <table border=""0"" width=""100%"" " +
                           @"                 class=""borda"">" +
                           @"              <tr> " +
                           @"                  <td width=""50%"" align=""left""> " +
                           @"                      " + MDN_GlobalVars.ParametrosGlobais.NomeEmpresa +
                           @"                  </td> " +
                           @"                  <td width=""50%"" align=""right""> " +
                           @"                      " + DateTime.Now.ToString("dd/MM/yyyy") +
                           @"                  </td> " +
                           @"              </tr> " +
                           @"              <tr> " +
                           @"                  <td align=""center"" colspan=""2""> " +
                           @"                      <b> <font size=""5"">ORÇAMENTO DO PEDIDO</font> <b> " +
                           @"                  </td> " +
                           @"              </tr> " +
                           @"          </table> " +
                           @"      </td> " +
                           @"      </tr> " +

                           @"      <tr> " +
                           @"          <td> " +
                           @"              <table border=""0"" width=""100%"" " +
                           @"                     class=""borda""> " +
                           @"                  <tr class=""titulos_esquerda""> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%""> " +
                           @"                              <tr class=""titulos_esquerda""> " +
                           @"                                  <td> " +
                           @"                                      Vendedor: " + Equipe.Codigo + " - " + Equipe.Nome +
                           @"                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                          <table border=""0"" width=""100%""> " +
                           @"                              <tr class=""titulos_esquerda""> " +
                           @"                                  <td> " +
                           @"                                      Cliente: " + Cliente.Codigo + " - " + Cliente.RazaoSocial +
                           @"                                  </td> " +
                         (MDN_GlobalVars.ParametrosPerfil.ExibeNomeFantasiaCNPJ ?
                          @"                                  <td> " +
                           @"                                      Nome Fantasia: " + Cliente.NomeFantasia + " " +
                           @"                                </td> " +
                           @"                                  <td> " +
                           @"                                      CNPJ/CPF: " + Cliente.NumCGCCPF + " " +
                           @"                                  </td> "
                          : string.Empty) +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> " +
                         (MDN_GlobalVars.ParametrosPerfil.ExibeRegiaCidadeUF ?
                          @"                  <tr class=""titulos_esquerda""> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%""> " +
                           @"                              <tr class=""titulos_esquerda""> " +
                           @"                                  <td> " +
                           @"                                      Região: " + Cliente.CodRegiao + " " +
                           @"                                </td> " +
                           @"                                  <td> " +
                           @"                                      Cidade: " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? Cliente.CidadePrincipal.Descricao : Cliente.DesCidadePrincipal) + " " +
                           @"                                  </td> " +
                           @"                                  <td> " +
                           @"                                      UF: " + (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? Cliente.CidadePrincipal.UF : Cliente.UfPrincipal) + " " +
                           @"                                  </td> " +
                           @"                              </tr> " +
                           @"                        </table> " +
                           @"                      </td>" +
                           @"                  </tr>" : "") +
                           @"                  </table> " +
                           @"              </td> " +
                           @"          </td> " +
                           @"       </tr> " +
                           /* Fim Cliente */
                           @"       <tr> " +
                           @"          <td> " +
                           @"              <table border=""0"" width=""100%"" " +
                           @"                     class=""borda"" cellspacing=""3"" cellpadding=""0""> " +
                           @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td width=""15%"" class=""titulos_esquerda""> " +
                           @"		                                Número do pedido: " +
                           @"	                                </td> " +
                           @"	                                <td width=""15%""> " +
                           @"		                                " + Codigo +
                           @"	                                </td> " +
                           @"	                                <td width=""15%"" text-align=""left"" colspan=""2"" class=""titulos_esquerda""> " +
                           @"		                                Data do orçamento: " +
                           @"	                                </td> " +
                           @"	                                <td width=""25%"" text-align=""left""> " +
                           @"		                                " + DataPedido.ToString("dd/MM/yyyy") +
                           @"	                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> ";
            #region Condição de Pagamento e Forma de Pagamento
            // When IdfFrete is "0", the payment condition gets a full-width row. Otherwise the
            // same row also shows the freight type. The totals section uses the same setting to
            // decide whether to show the freight value.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "0")
            {
                // Freight is off here, so the row pairs the label with the condition description
                // across the remaining columns.
                sHtml+=    @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td colspan=""2"" width=""18%"" class=""titulos_esquerda""> " +
                           @"		                                Condição de pagamento: " +
                           @"	                                </td> " +
                           @"	                                <td colspan=""5""> " +
                           @"		                                " + CondicaoPagamento.Descricao +
                           @"	                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> ";
            }
            else
            {
                // The freight type is shown as CIF when IdfTipoFrete is "0" and as FOB for any
                // other value.
                sHtml+=    @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td width=""15%"" class=""titulos_esquerda""> " +
                           @"		                                Condição de pagamento: " +
                           @"	                                </td> " +
                           @"	                                <td width=""15%""> " +
                           @"		                                " + CondicaoPagamento.Descricao +
                           @"	                                </td> " +
                           @"	                                <td width=""15%"" text-align=""left"" colspan=""2"" class=""titulos_esquerda""> " +
                           @"		                                Tipo de Frete: " +
                           @"	                                </td> " +
                           @"	                                <td width=""25%"" text-align=""left""> " +
                           @"		                                " + (IdfTipoFrete == "0" ? "CIF" : "FOB") +
                           @"	                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> ";
            }
            // The payment form row is always written. It then closes the bordered table and the
            // outer row, leaving the 1024px table open for the sections that follow.
            sHtml +=       @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td colspan=""2"" width=""18%"" class=""titulos_esquerda""> " +
                           @"		                                Forma de pagamento: " +
                           @"	                                </td> " +
                           @"	                                <td colspan=""5""> " +
                           @"		                                " + FormaPagamento.Descricao +
                           @"	                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> " +
                           @"              </table> " +
                           @"          </td> " +
                           @"      </tr> ";
            #endregion
            // The whole order header is written in a single call, so a failure leaves none of it
            // in the file.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro);
        }

        /// <summary>
        /// Escreve a Observações Internas e de NF
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_EscreverObservacoes(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // When the observations parameter is off, nothing is written and true is returned, so
            // the section chain continues.
            if (!MDN_GlobalVars.ParametrosGlobais.IdExiObserPedOrc)
                return true;

            // Writes two bordered rows: internal notes, then the invoice note. ObsInterna and
            // ObsInterna2 are joined by a newline, which HTML renders as a space inside the cell.
            string sHtml = @"      <tr> " +
                           @"          <td> " +
                           @"              <table border=""0"" width=""100%"" " +
                           @"                     class=""borda"" cellspacing=""3"" cellpadding=""0""> " +
                           @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td colspan=""2"" width=""18%"" class=""titulos_esquerda""> " +
                           @"		                                <b>Observações do Pedido:</b> " +
                           @"	                                </td> " +
                           @"	                                <td colspan=""5""> " +
                           @"		                                " + ObsInterna + "\n" + ObsInterna2 +
                           @"	                                </td> " +
                           @"                              </tr> " +
                           @"                          </table> " +
                           @"                      </td> " +
                           @"                  </tr> " +
                           @"             </table > " +
                           @"          </td> " +
                           @"      </tr> " +
                           @"      <tr> " +
                           @"          <td> " +
                           @"              <table border=""0"" width=""100%"" " +
                           @"                     class=""borda"" cellspacing=""3"" cellpadding=""0""> " +
                           @"                  <tr> " +
                           @"                      <td> " +
                           @"                          <table border=""0"" width=""100%"" cellspacing=""0"" cellpadding=""0""> " +
                           @"                              <tr> " +
                           @"	                                <td colspan=""2"" width=""18%"" class=""titulos_esquerda""> " +
                           @" 		                        <b>Observações para NF:</b> " +
                           @"	                                </td> " +
                           @"	                                <td colspan=""5""> " +
                           @"		                            " + ObsNotaFiscal + " " +
                           @" 	                            </td> " +
                           @"                              </tr> " +
                           @"                         </table> " +
                           @"                     </td> " +
                           @"                  </tr> " +
                           @"              </table> " +
                           @"          </td> " +
                           @"      </tr> ";

            // Both observation rows are written in a single call.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro);
        }

        /// <summary>
        /// Escreve no stream o cabecalho da tabela de itens e, para cada item do pedido, uma linha envolvida na tag "tr"
        /// com os dados do item.
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_EscreverItensPedido(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            int[] larguraColunas;
            #region Widths das Colunas da grid Itens
            // Column widths are percentages written into the width attributes of the header and
            // data cells. The array has 13 entries, and each column picks its own index.
            larguraColunas = new int[] { 5, 25, 3, 25, 3, 15, 6, 15, 15, 3, 15, 
                                         10, 10};
            #endregion

            // The header cells are built in a fixed order: Item, Código, Unidade, Produto, Cod.
            // Fabricante, Marca, Importado, Derivação, Preço, Qtde., Classif, %ICMS, ST, Peso and
            // Valor. Optional columns depend on the same parameters as the data cells below, so
            // header and rows stay aligned only while each condition is identical in both places.
            // The three tax columns need ST calculation to be on and taxes not hidden in e-mail.
            string sHtml = @"<tr> " +
                           @"    <td> " +
                           @"        <table border=""0"" width=""100%"" class=""zebrada"" style=""border: 1px solid black""> " +
                           @"            <thead> " +
                           @"                <tr class=""titulos_centro""> " +
                            (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao
                             ? @"                    <td align=""left"" width=""" + larguraColunas[9].ToString() + @"%""> " +
                               @"                        Item " +
                               @"                    </td> "
                             : string.Empty) +
                           @"                    <td align=""left"" width=""" + larguraColunas[0].ToString() + @"%""> " +
                           @"                        Código " +
                           @"                    </td> " +
                           @"                    <td align=""left"" width=""" + larguraColunas[4].ToString() + @"%""> " +
                           @"                        Unidade " +
                           @"                    </td> " +
                           @"                    <td align=""left"" width=""" + larguraColunas[1].ToString() + @"%""> " +
                           @"                        Produto " +
                           @"                    </td> " +
                            (MDN_GlobalVars.ParametrosPerfil.IdfExibeCodigoFabricante ?
                            @"                    <td aling=""left"" width=""" + larguraColunas[11].ToString() + @"%""> " +
                            @"                        Cod. Fabricante " +
                            @"                    </td> " : string.Empty) +
                            (MDN_GlobalVars.ParametrosPerfil.IdfExibeMarca ?
                            @"                    <td aling=""left"" width=""" + larguraColunas[12].ToString() + @"%""> " +
                            @"                        Marca " +
                            @"                    </td> " : string.Empty) +
                             (MDN_GlobalVars.ParametrosPerfil.IdfExibeStatusImportado ?
                            @"                    <td align=""left"" width=""" + larguraColunas[9].ToString() + @"%""> " +
                            @"                        Importado " +
                            @"                    </td> " : string.Empty) +
                          (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao
                           ? @"                    <td align=""left"" width=""" + larguraColunas[3].ToString() + @"%""> " +
                             @"                        Derivação " +
                             @"                    </td> "
                           : string.Empty) +
                           @"                    <td align=""left"" width=""" + larguraColunas[5].ToString() + @"%""> " +
                           @"                        Preço " +
                           @"                    </td> " +
                           @"                    <td align=""left"" width=""" + larguraColunas[6].ToString() + @"%""> " +
                           @"                        Qtde. " +
                           @"                    </td> " +
                         (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO && !MDN_GlobalVars.ParametrosGlobais.IdfOcultaImpostoEmail
                          ? @"                    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                            @"                        Classif " +
                            @"                    </td> " +
                            @"                    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                            @"                        %ICMS " +
                            @"                    </td> " +
                            @"                    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                            @"                        ST " +
                            @"                    </td> "
                          : string.Empty) +
               (MDN_GlobalVars.ParametrosPerfil.IdfApresentaPesoTotalResumo
                ? @"                    <td align=""left"" width=""" + larguraColunas[7].ToString() + @"%""> " +
                  @"                        Peso " +
                  @"                    </td> "
                : string.Empty) +
                           @"                    <td align=""left"" width=""" + larguraColunas[8].ToString() + @"%""> " +
                           @"                        Valor " +
                           @"                    </td> ";

            // Closes the header row and thead, then opens tbody before any item is fetched. The
            // header therefore reaches the file even if the item query fails afterwards.
            sHtml += @"        </tr> " +
                          @"    </thead> " +
                          @"<tbody> ";
            // The header is written on its own so each item row can be appended separately
            // afterwards.
            if (!OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro))
                return false;

            // A fresh item table is read from the database. When items are shown in insertion
            // sequence, it is sorted by NRSQIT. Otherwise rows keep whatever order the query
            // returned, since the SQL has no ORDER BY.
            Ldx_DbDataTable dtItens = ListaItensVendidos();
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao)
                dtItens.Sort("NRSQIT");

            // The cursor is placed on the first row. The do…while emits that row before the first
            // call to Next and ends when Next returns false.
            dtItens.First();
            do
            {
                // Builds one table row in the same column order as the header. The maker-code
                // column shows DSEEMB. The brand column creates an MD_Produto for each item and
                // asks it for the maker description, which means one extra lookup per row.
                // Importado shows "Sim" when IDTPPR is "1" and "Não" otherwise. The quantity is
                // followed by DSDQTD in parentheses when it is not empty, so QTDVND 12 with DSDQTD
                // "x" prints "12 (x)".
                sHtml = @"<tr> " +
                (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao
                 ? @"    <td align=""left"" width=""" + larguraColunas[2].ToString() + @"%""> " +
                   @"        " + dtItens.FieldByName("NRSQIT").AsString + @" " +
                   @"    </td> "
                 : string.Empty) +
               @"    <td align=""left"" width=""" + larguraColunas[0].ToString() + @"%""> " +
               @"        " + dtItens.FieldByName("CDPROD").AsString + @" " +
               @"    </td> " +
               @"    <td align=""left"" width=""" + larguraColunas[4].ToString() + @"%""> " +
               @"        " + dtItens.FieldByName("DSUNID").AsString + @" " +
               @"    </td> " +
               @"    <td align=""left"" width=""" + larguraColunas[1].ToString() + @"%""> " +
               @"        " + dtItens.FieldByName("DSITEM").AsString + @" " +
               @"    </td> " +
                    (MDN_GlobalVars.ParametrosPerfil.IdfExibeCodigoFabricante ?
               @"    <td aling=""left"" width=""" + larguraColunas[11].ToString() + @"%""> " +
               @"        " +  dtItens.FieldByName("DSEEMB").AsString + @" " +
               @"    </td> " : string.Empty) +
                    (MDN_GlobalVars.ParametrosPerfil.IdfExibeMarca ?
               @"    <td aling=""left"" width=""" + larguraColunas[12].ToString() + @"%""> " +
               @"        " + new MD_Produto(dtItens.FieldByName("CDPROD").AsString, dtItens.FieldByName("CDDRV").AsString).SelecionaDescricaoFabricante() + " " +
               @"    </td> " :string.Empty) +
                    (MDN_GlobalVars.ParametrosPerfil.IdfExibeStatusImportado ?
               @"    <td aling=""left"" width=""" + larguraColunas[12].ToString() + @"%""> " +
               @"        " + (dtItens.FieldByName("IDTPPR").AsString.Equals("1") ? "Sim" : "Não") + " " +
               @"    </td> "
                    : string.Empty) +
                    (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao
                     ? @"    <td align=""left"" width=""" + larguraColunas[3].ToString() + @"%""> " +
                       @"        " + dtItens.FieldByName("CDDRV").AsString + " - " + dtItens.FieldByName("DSDRV").AsString + " " +
                       @"    </td> "
                     : string.Empty) +
               @"    <td align=""left"" width=""" + larguraColunas[5].ToString() + @"%""> " +
               @"        " + dtItens.FieldByName("VLVEND").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + @" " +
               @"    </td> " +
               @"    <td align=""left"" width=""" + larguraColunas[6].ToString() + @"%""> " +
               @"        " + dtItens.FieldByName("QTDVND").AsString + 
               (string.IsNullOrEmpty(dtItens.FieldByName("DSDQTD").AsString) ? "" : " (" + dtItens.FieldByName("DSDQTD").AsString + ")") +
               @"    </td> " +
                    (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO && !MDN_GlobalVars.ParametrosGlobais.IdfOcultaImpostoEmail
                     ? @"    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                       @"        " + dtItens.FieldByName("CDTFPR").AsString + @" " +
                       @"    </td> " +
                       @"    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                       @"        " + dtItens.FieldByName("ALIQ").AsString + @" " +
                       @"    </td> " +
                       @"    <td align=""left"" width=""" + larguraColunas[10].ToString() + @"%""> " +
                       @"        " + dtItens.FieldByName("VLST").AsString + @" " +
                       @"    </td> "
                     : string.Empty);

                // Weight is computed only when the profile shows weight, matching the optional
                // Peso header column. CalculaPesoItem receives the unit-conversion flag, the
                // product weight, the factor and the sold quantity.
                if(MDN_GlobalVars.ParametrosPerfil.IdfApresentaPesoTotalResumo)
                {
                    // o peso recebido no dtItens está sem nenhuma formatação e não sendo usado como string aqui então acho que assim não o usaremos vazio
                    decimal peso = CalculaPesoItem(dtItens.FieldByName("IDFATOR").AsString, dtItens.FieldByName("PESO").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal,
                                                 dtItens.FieldByName("FATOR").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal, dtItens.FieldByName("QTDVND").DecimalFormatMilhar(4).AsDecimal);
                    // The item weight is formatted with three decimals, the same precision the
                    // totals section uses for the total weight.
                    sHtml +=   @"    <td align=""left"" width=""" + larguraColunas[7].ToString() + @"%""> " +
                               @"        " + new Ldx_Object(peso).DecimalFormatMilhar(3).AsString + @" " +
                               @"    </td> ";
                }
                // The line total VLTOT uses the globally configured number of decimals, like the
                // unit price.
                sHtml += @"    <td align=""left"" width=""" + larguraColunas[8].ToString() + @"%""> " +
                          @"        " + dtItens.FieldByName("VLTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + @" " +
                          @"    </td> ";
                // Closes the item row. Every optional cell above was appended before this tag, so
                // the row carries as many cells as the header.
                sHtml += @"</tr> ";

                // Each row is written as soon as it is built. A failed write returns false at
                // once, leaving a partial table that the caller deletes.
                if (!OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro))
                    return false;
            } while (dtItens.Next());
            // The item table is disposed once all rows are written, and the reference is then
            // cleared.
            dtItens.Dispose();
            dtItens = null;
            // Closes tbody, the items table and the cell and row that hold it inside the outer
            // layout table.
            sHtml = @"            </tbody> " +
                    @"        </table> " +
                    @"    </td> " +
                    @"</tr> ";

            // The closing tags are written last, and the result of that write is the method's
            // result.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro);
        }

        /// <summary>
        /// Escreve os totais do pedido dentro de uma tabela utilizando tags "tr" do html
        /// </summary>
        /// <param name="streamArquivo">stream do arquivo a ser escrito</param>
        /// <param name="mensagemErro">referencia que conterá a mensagem de erro caso ocorra alguma falha</param>
        /// <returns>true caso tenha escrito com sucesso, false caso ocorra alguma falha</returns>
        private bool OrcamentoPedido_HTML_EscreverTotais(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // Faz uma rápida consulta nos itens para pegar a contagem
            Ldx_DbDataTable dtItens = ListaItensVendidos();

            // The item table is read again only for RecordCount, which counts item lines, not
            // summed quantities. The total weight row follows IdfApresentaPesoTotalResumo, and the
            // ST row follows the same condition as the tax columns. The freight row appears when
            // IdfFrete is not "0", matching the freight type shown in the header. The final total
            // row is hidden when IdfOcultaImpostoEmail is set. All monetary values use the
            // configured number of decimals, and the weight uses three.
            string sHtml = @"<tr> " +
                           @"    <td style=""border: 1px solid black;""> " +
                           @"        <table align=""right"" border=""0"" width=""25%""> " +
                           @"            <tr> " +
                           @"                <td align=""left"" width=""10%""> " +
                           @"                    <font size=""5""><strong> Totais:</strong></font> " +
                           @"                </td> " +
                           @"            </tr> " +
                    (MDN_GlobalVars.ParametrosPerfil.IdfApresentaPesoTotalResumo ?
                           @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Total Peso: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                    " + new Ldx_Object(PesoTotal()).DecimalFormatMilhar(3).AsString + @" " +
                           @"                </td> " +
                           @"            </tr> "
                        : "") +
                           @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Total itens: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                    " + dtItens.RecordCount + @"  " +
                           @"                </td> " +
                           @"            </tr> " +
                           @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Valor total: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                       " + new Ldx_Object(VlrPedido).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                           @"                </td> " +
                           @"            </tr> " +
                        (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO && !MDN_GlobalVars.ParametrosGlobais.IdfOcultaImpostoEmail
                         ? @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Valor ST: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                    " + new Ldx_Object(VlrST).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + @" " +
                           @"                </td> " +
                           @"            </tr> "
                         : "") +
                        (MDN_GlobalVars.ParametrosGlobais.IdfFrete != "0"
                         ? @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Valor Frete: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                    " + new Ldx_Object(VlrFrete).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + @" " +
                           @"                </td> " +
                           @"            </tr> "
                         : "") +
                        (!MDN_GlobalVars.ParametrosGlobais.IdfOcultaImpostoEmail
                        ? @"            <tr> " +
                           @"                <td align=""left"" colspan=""2"" width=""30%""> " +
                           @"                    Valor Total Pedido: " +
                           @"                </td> " +
                           @"                <td align=""right"" width=""10%""> " +
                           @"                       " + new Ldx_Object(VlrFinal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                           @"                </td> " +
                           @"            </tr> "
                        : "") +
                          @"            </table> " +
                          @"        </td> " +
                          @"    </tr> ";
            //Dispose da query temporária
            dtItens.Dispose();
            // The temporary table was disposed just above, and the reference is cleared before the
            // write.
            dtItens = null;
            // Totals are written in a single call, and its result decides whether the chain in
            // OrcamentoPedido_HTML_GerarHtml continues.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, sHtml, ref mensagemErro);
        }
        #endregion
    }
}
