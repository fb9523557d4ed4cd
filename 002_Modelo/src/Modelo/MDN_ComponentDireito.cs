using System.Resources;

namespace Modelo
{
    /// <summary>
    /// Controle de direitos dos módulos
    /// </summary>
    public class MDN_ComponentDireito
    {
        #region Atributos
        private MDN_Modulo _modulo;
        private System.ComponentModel.Component _component;
        /// <summary>
        /// VISUALIZAR is the default action when the empty constructor is used.
        /// </summary>
        private ENN_AcaoDireito _tpacao = ENN_AcaoDireito.VISUALIZAR;
        private bool _removesemfilho;
        /// <summary>
        /// Left false by the constructors that take no dinamic argument.
        /// </summary>
        private bool _dinamic;

        #endregion
        #region Propriedades
        /// <summary>
        /// Módulo
        /// </summary>
        public MDN_Modulo Modulo
        {
            get { return this._modulo; }
        }
        /// <summary>
        /// Componente
        /// </summary>
        public System.ComponentModel.Component Component
        {
            get { return this._component; }
        }
        /// <summary>
        /// Tipo de ação do componente
        /// </summary>
        public ENN_AcaoDireito Acao
        {
            get { return this._tpacao; }
        }
        /// <summary>
        /// Remover se o módulo não possuir filhos visíveis
        /// </summary>
        public bool RemoveSemFilho
        {
            get { return this._removesemfilho; }
        }
        /// <summary>
        /// Remover se o módulo foi chamada dinamicamente por rotinas da aplicação
        /// </summary>
        public bool Dinamic
        {
            get { return this._dinamic; }
        }
        #endregion
        #region Construtores
        /// <summary>
        /// Construtor Vazio REMOVESEMFILHO false
        /// </summary>
        public MDN_ComponentDireito()
        {
            
        }
        /// <summary>
        /// Construtor REMOVESEMFILHO false
        /// </summary>
        /// <param name="modulo">Módulo</param>
        /// <param name="component">Componente</param>
        /// <param name="tpacao">Ação</param>
        public MDN_ComponentDireito(MDN_Modulo modulo, System.ComponentModel.Component component, ENN_AcaoDireito tpacao)
        {
            // Each constructor sets every field itself instead of chaining to another one, so a
            // field added later must be assigned in all of them.
            this._modulo = modulo;
            this._component = component;
            this._tpacao = tpacao;
            this._removesemfilho = false;
        }
        /// <summary>
        /// Construtor Chamada dinâmica de módulos
        /// </summary>
        /// <param name="modulo">Módulo Dinâmico</param>
        /// <param name="component">Componente</param>
        /// <param name="tpacao">Ação</param>
        public MDN_ComponentDireito(MDN_Modulo modulo, System.ComponentModel.Component component, ENN_AcaoDireito tpacao, int dinamic)
        {
            this._modulo = modulo;
            this._component = component;
            this._tpacao = tpacao;
            this._removesemfilho = false;
            // Only the value 1 turns on dynamic mode; 0, 2 or negative values all leave it off.
            this._dinamic = dinamic == 1;
        }
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="modulo">Módulo</param>
        /// <param name="component">Componente</param>
        /// <param name="tpacao">Ação</param>
        /// <param name="removesemfilho">Remove se o módulo não possuir filhos visíveis</param>
        public MDN_ComponentDireito(MDN_Modulo modulo, System.ComponentModel.Component component, ENN_AcaoDireito tpacao, bool removesemfilho)
        {
            this._modulo = modulo;
            this._component = component;
            this._tpacao = tpacao;
            this._removesemfilho = removesemfilho;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="modulo">Módulo</param>
        /// <param name="component">Componente</param>
        /// <param name="tpacao">Ação</param>
        /// <param name="removesemfilho">Remove se o módulo não possuir filhos visíveis</param>
        public MDN_ComponentDireito(MDN_Modulo modulo, System.ComponentModel.Component component, ENN_AcaoDireito tpacao, bool removesemfilho, int dinamic)
        {
            this._modulo = modulo;
            this._component = component;
            this._tpacao = tpacao;
            this._removesemfilho = removesemfilho;
            this._dinamic = dinamic == 1;
        }
        #endregion
    }
}
