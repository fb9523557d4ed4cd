using System;

namespace Modelo
{
    /// <summary>
    /// Verifica a plataforma da equipe trazida na carga antes de liberar os módulos de venda.
    /// </summary>
    public static class MDN_TipoPlataforma
    {
        /// <summary>
        /// Com a validação desligada nos parâmetros globais, toda equipe passa. Ligada, a equipe
        /// precisa ter o tipo de plataforma informado na carga; sem ele a mensagem pede nova carga.
        /// </summary>
        public static bool VerificaPlataformaCarga(string codigoTipoPlataforma, ENN_TipoSistema tipoSistema, ref string mensagem, bool idfValidaPlataforma)
        {
            if (!idfValidaPlataforma)
                return true;

            if (String.IsNullOrEmpty(codigoTipoPlataforma) || codigoTipoPlataforma.Trim() == "")
            {
                mensagem = "O tipo de plataforma da equipe não foi informado na carga!" + "\n" +
                           "Altere o cadastro da equipe e gere uma carga completa.";
                return false;
            }

            return true;
        }
    }
}
