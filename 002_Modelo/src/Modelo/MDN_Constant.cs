namespace Modelo
{
    /// <summary>
    /// Constantes que as telas passam entre si (tipo do e-mail do pedido, lido em AC_EmailPedido)
    /// </summary>
    public static class MDN_Constant
    {
        public const string C_ORCAMENTO = "orcamento";
        public const string C_PEDIDO = "pedido";
    }
}
