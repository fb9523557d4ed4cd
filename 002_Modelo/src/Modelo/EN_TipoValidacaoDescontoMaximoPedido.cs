/*
 * Chooses the basis for maximum order discount checks: seller profile or client-type range.
 */
namespace Modelo 
{
	public enum EN_TipoValidacaoDescontoMaximoPedido 
	{
	    PERFIL_VENDEDOR,
	    INTERVALO_TIPO_CLIENTE
	}
}
