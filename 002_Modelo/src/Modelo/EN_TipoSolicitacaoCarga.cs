/*
 * Distinguishes a complete load request from a partial one; COMPLETA is the default.
 */
namespace Modelo 
{
	public enum EN_TipoSolicitacaoCarga 
	{
        COMPLETA,
        PARCIAL
    }
}
