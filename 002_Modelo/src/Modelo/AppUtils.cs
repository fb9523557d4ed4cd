// AppUtils é o nome com que MD_Parametros chama o namespace Modelo (AppUtils.EN_..., AppUtils.Generico).
global using AppUtils = Modelo;

namespace Modelo
{
    /// <summary>
    /// Valores dos indicadores (IDF...) gravados como texto nas tabelas de parâmetros.
    /// </summary>
    public static class Generico
    {
        public const string LIGADO = "1";
        public const string DESLIGADO = "0";
    }
}
