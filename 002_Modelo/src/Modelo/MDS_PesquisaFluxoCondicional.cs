using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Conditional-flow rule for a question in TPFLUXOCOND: compares an answer to the configured
    /// values and either points to the next question (CDPERS) or ends the survey (IDFIPQ).
    /// </summary>
    public class MDS_PesquisaFluxoCondicional : ModelBase
    {

        #region Atributos

        private string _codigo = "";
        private string _codPergunta = "";
        private string _codProximaPergunta = "";
        private string _operador = "";
        private string _valorTexto = "";
        private decimal _valorNumerico = 0;
        private decimal _valorMaximo = 0;
        /// <summary>
        /// The 1970-01-01 default is the Unix epoch, matching how dates are stored elsewhere; a
        /// rule with no date set compares against that day.
        /// </summary>
        private DateTime _dataInicial = new DateTime(1970, 1, 1);
        private DateTime _dataFinal = new DateTime(1970, 1, 1);
        private string _idfFimPesquisa = "";

        #endregion

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string CodPergunta
        {
            get
            {
                return _codPergunta;
            }
            set
            {
                _codPergunta = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codPergunta").IncField = true;
            }
        }
        public string CodProximaPergunta
        {
            get
            {
                return _codProximaPergunta;
            }
            set
            {
                _codProximaPergunta = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codProximaPergunta").IncField = true;
            }
        }
        public string Operador
        {
            get
            {
                return _operador;
            }
            set
            {
                _operador = value;
                MappingTable.Fields.Find(p => p.Atributo == "_operador").IncField = true;
            }
        }
        public string ValorTexto
        {
            get
            {
                return _valorTexto;
            }
            set
            {
                _valorTexto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_valorTexto").IncField = true;
            }
        }
        public decimal ValorNumerico
        {
            get
            {
                return _valorNumerico;
            }
            set
            {
                _valorNumerico = value;
                MappingTable.Fields.Find(p => p.Atributo == "_valorNumerico").IncField = true;
            }
        }
        public decimal ValorMaximo
        {
            get
            {
                return _valorMaximo;
            }
            set
            {
                _valorMaximo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_valorMaximo").IncField = true;
            }
        }
        public DateTime DataInicial
        {
            get
            {
                return _dataInicial;
            }
            set
            {
                _dataInicial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataInicial").IncField = true;
            }
        }
        public DateTime DataFinal
        {
            get
            {
                return _dataFinal;
            }
            set
            {
                _dataFinal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataFinal").IncField = true;
            }
        }
        public bool IdfFimPesquisa
        {
            get
            {
                return (_idfFimPesquisa == "1");
            }
            set
            {

                _idfFimPesquisa = (value ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfFimPesquisa").IncField = true;
            }
        }

        #endregion

        #region Construtores

        /// <summary>
        /// Every column here, including the key CDFLUX, is added with the last flag true.
        /// </summary>
        public MDS_PesquisaFluxoCondicional() : base(Conexao.Connection)
        {
            this.MappingTable             = new MappingTable("TPFLUXOCOND");
            this.MappingTable.AddField ("CDFLUX", "_codigo", true, true);
            this.MappingTable.AddField ("CDPER", "_codPergunta", false, true);
            this.MappingTable.AddField ("CDPERS", "_codProximaPergunta", false, true);
            this.MappingTable.AddField ("DSOPER", "_operador", false, true);
            this.MappingTable.AddField ("VLCNDS", "_valorTexto", false, true);
            this.MappingTable.AddField ("VLCNDD", "_valorNumerico", false, true);
            this.MappingTable.AddField ("VLMAX", "_valorMaximo", false, true);
            this.MappingTable.AddField ("DTINCD", "_dataInicial", false, true);
            this.MappingTable.AddField ("DTFNCD", "_dataFinal", false, true);
            this.MappingTable.AddField ("IDFIPQ", "_idfFimPesquisa", false, true);
        }
        public MDS_PesquisaFluxoCondicional(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        #endregion

        #region Metodos

        // Metodo utilizado para validar se o fluxo que a pesquisa quer seguir esta de acordo com a propriedade da pesquisa
        public bool ValidaFluxoCondicional(MDS_PesquisaResposta resposta)
        {
            
            // Verificações de Igual, Diferente, Maior, Maior igual, Menor, Menor igual, Entre
            if (Operador == "=")
                return ValidaCamposIguais(resposta);
            else if (Operador == "!=")
                return ValidaCamposDiferentes(resposta);
            else if (Operador == "<")
                return ValidaCamposMenor(resposta);
            else if (Operador == "<=")
                return ValidaCamposMenorIgual(resposta);
            else if (Operador == ">")
                return ValidaCamposMaior(resposta);
            else if (Operador == ">=")
                return ValidaCamposMaiorIgual(resposta);
            else if (Operador == "between")
                return ValidaCamposEntre(resposta);

            return false;

        }//Fim ValidaFluxoCondicional
        
        // Metodo utilizado para validar se o campo é igual a comparação realizada
        public bool ValidaCamposIguais (MDS_PesquisaResposta resposta)
        {
            
            // Se o valor da resposta for data, verifica se o valor é igual
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (DataInicial.Date == resposta.VlrRespostaDataHora.Date);

            // Se o valor da resposta for decimal, verifica se o valor é igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (ValorNumerico == resposta.VlrRespostaNumerica);

            // Se o valor da resposta for inteiro, verifica se o valor é igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (ValorNumerico == resposta.VlrRespostaNumerica);

            // Se o valor da resposta for texto, verifica se o valor é igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.TEXTO)
                return (ValorTexto == resposta.VlrRespostaTexto);

            // Se o valor da resposta for lista, verifica se o valor é igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (ValorNumerico == resposta.VlrRespostaLista.NumIdentificadorFluxo);

            // Se o valor da resposta for hora, verifica se o valor é igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (DataInicial.TimeOfDay == resposta.VlrRespostaDataHora.TimeOfDay);
    
            // A question type not listed here never matches.
            return false;
        }//Fim ValidaCamposIguais

        // Metodo utilizado para validar se o campo é diferente a comparação realizada
        public bool ValidaCamposDiferentes (MDS_PesquisaResposta resposta)
        {
            
            // Se o valor da resposta for data, verifica se o valor é diferente
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (DataInicial.Date != resposta.VlrRespostaDataHora.Date);

            // Se o valor da resposta for decimal, verifica se o valor é diferente
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (ValorNumerico != resposta.VlrRespostaNumerica);

            // Se o valor da resposta for inteiro, verifica se o valor é diferente
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (ValorNumerico != resposta.VlrRespostaNumerica);

            // Se o valor da resposta for texto, verifica se o valor é diferente
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.TEXTO)
                return (ValorTexto != resposta.VlrRespostaTexto);

            // Se o valor da resposta for lista, verifica se o valor é diferente
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (ValorNumerico != resposta.VlrRespostaLista.NumIdentificadorFluxo);

            // Se o valor da resposta for hora, verifica se o valor é diferente
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (DataInicial.TimeOfDay != resposta.VlrRespostaDataHora.TimeOfDay);
    
            return false;
        }//Fim ValidaCamposDiferentes

        // Metodo utilizado para validar se o campo é menor a comparação realizada
        public bool ValidaCamposMenor (MDS_PesquisaResposta resposta)
        {

            // Se o valor da resposta for data, verifica se o valor é menor
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (resposta.VlrRespostaDataHora.Date < DataInicial.Date);

            // Se o valor da resposta for decimal, verifica se o valor é menor
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (resposta.VlrRespostaNumerica < ValorNumerico);

            // Se o valor da resposta for inteiro, verifica se o valor é menor
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (resposta.VlrRespostaNumerica < ValorNumerico);

            // Se o valor da resposta for lista, verifica se o valor é menor
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (resposta.VlrRespostaLista.NumIdentificadorFluxo < ValorNumerico);

            // Se o valor da resposta for hora, verifica se o valor é menor
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (resposta.VlrRespostaDataHora.TimeOfDay < DataInicial.TimeOfDay);

            return false;
        }//Fim ValidaCamposMenor
        
        // Metodo utilizado para validar se o campo é menor igual a comparação realizada
        public bool ValidaCamposMenorIgual (MDS_PesquisaResposta resposta)
        {

            // Se o valor da resposta for data, verifica se o valor é menor ou igual
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (resposta.VlrRespostaDataHora.Date <= DataInicial.Date);

            // Se o valor da resposta for decimal, verifica se o valor é menor ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (resposta.VlrRespostaNumerica <= ValorNumerico);

            // Se o valor da resposta for inteiro, verifica se o valor é menor ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (resposta.VlrRespostaNumerica <= ValorNumerico);

            // Se o valor da resposta for lista, verifica se o valor é menor ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (resposta.VlrRespostaLista.NumIdentificadorFluxo <= ValorNumerico);

            // Se o valor da resposta for hora, verifica se o valor é menor ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (resposta.VlrRespostaDataHora.TimeOfDay <= DataInicial.TimeOfDay);
 
            return false;
        }//Fim ValidaCamposMenorIgual
        
        // Metodo utilizado para validar se o campo é maior a comparação realizada
        public bool ValidaCamposMaior (MDS_PesquisaResposta resposta)
        {

            // Se o valor da resposta for data, verifica se o valor é maior
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (resposta.VlrRespostaDataHora.Date > DataInicial.Date);
            
            // Se o valor da resposta for decimal, verifica se o valor é maior
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (resposta.VlrRespostaNumerica > ValorNumerico);

            // Se o valor da resposta for inteiro, verifica se o valor é maior
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (resposta.VlrRespostaNumerica > ValorNumerico);

            // Se o valor da resposta for lista, verifica se o valor é maior
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (resposta.VlrRespostaLista.NumIdentificadorFluxo > ValorNumerico);

            // Se o valor da resposta for hora, verifica se o valor é maior
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (resposta.VlrRespostaDataHora.TimeOfDay > DataInicial.TimeOfDay);

            return false;
        }//Fim ValidaCamposMaior
        
        // Metodo utilizado para validar se o campo é maior igual a comparação realizada
        public bool ValidaCamposMaiorIgual (MDS_PesquisaResposta resposta)
        {
            
            // Se o valor da resposta for data, verifica se o valor é maior ou igual
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (resposta.VlrRespostaDataHora.Date >= DataInicial.Date);
            
            // Se o valor da resposta for decimal, verifica se o valor é maior ou igual
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (resposta.VlrRespostaNumerica >= ValorNumerico);
            
            // Se o valor da resposta for inteiro, verifica se o valor é maior ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (resposta.VlrRespostaNumerica >= ValorNumerico);

            // Se o valor da resposta for lista, verifica se o valor é maior ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (resposta.VlrRespostaLista.NumIdentificadorFluxo >= ValorNumerico);

            // Se o valor da resposta for hora, verifica se o valor é maior ou igual
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (resposta.VlrRespostaDataHora.TimeOfDay >= DataInicial.TimeOfDay);
            
            return false;
        }//Fim ValidaCamposMaiorIgual
        
        // Metodo utilizado para validar se o campo é entre a comparação realizada
        public bool ValidaCamposEntre (MDS_PesquisaResposta resposta)
        {
            
            // Se o valor da resposta for data, verifica se o valor esta entre
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                return (DataInicial.Date <= resposta.VlrRespostaDataHora.Date && 
                   DataFinal.Date >= resposta.VlrRespostaDataHora.Date);

            // Se o valor da resposta for decimal, verifica se o valor esta entre
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                return (ValorNumerico <= resposta.VlrRespostaNumerica && 
                   ValorMaximo >= resposta.VlrRespostaNumerica);

            // Se o valor da resposta for inteiro, verifica se o valor esta entre
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                return (ValorNumerico <= resposta.VlrRespostaNumerica && 
                   ValorMaximo >= resposta.VlrRespostaNumerica);

            // Se o valor da resposta for lista, verifica se o valor esta entre
            else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                return (ValorNumerico <= resposta.VlrRespostaLista.NumIdentificadorFluxo && 
                   ValorMaximo >= resposta.VlrRespostaLista.NumIdentificadorFluxo);

            // Se o valor da resposta for hora, verifica se o valor esta entre
            if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                return (DataInicial.TimeOfDay <= resposta.VlrRespostaDataHora.TimeOfDay && 
                   DataFinal.TimeOfDay >= resposta.VlrRespostaDataHora.TimeOfDay);
            
            return false;
        }//Fim ValidaCamposEntre

        // Metodo utilizado para ajustar o problema da inserção / atualização dos campos CDPERS ou IDFIPQ
        private void ControlaProximaPerguntaOuFim ()
        {
            
            // Verificação realizada para encerrar a pesquisa, se encerrou, limpa o campo CDPERS
            if (IdfFimPesquisa)
            {

                // Verifica o tipo do banco de dados para realizar a correção do problema da inserção de uma string vasia ou nula
                switch (Persistencia.Conexao.IdfBanco)
                {
                    
                    // No caso do banco firebird, limpa a variavel utilizando null 
                    case Ldx_Enum.BANCO.FIREBIRD:       
                        // Assigning through the property also flags CDPERS as an included field,
                        // so the cleared value is written.
                        CodProximaPergunta = null;
                        break;
                    
                    // No caso do SQLite, limpa a variavel utilizando string vazia
                    case Ldx_Enum.BANCO.SQLITE:         
                        CodProximaPergunta = "";
                        break;

                    // No caso do MSSQL, utiliza qualquer um dos dois métodos anteriores
                    case Ldx_Enum.BANCO.SQL_SERVER:
                        CodProximaPergunta = null;
                        break;
                }              

            }

        }//Fim ControlaProximaPerguntaOuFim

        // Sobrescrita do metodo Insert
        public override int Insert()
        {
            // The clearing must run before base.Insert so the adjusted value is what gets
            // persisted; Update follows the same order.
            ControlaProximaPerguntaOuFim();
            return base.Insert();
        }//Fim Insert

        // Sobrescrita do metodo Update
        public override int Update()
        {
            ControlaProximaPerguntaOuFim();
            return base.Update();
        }//Fim Update

        #endregion

    }
}
