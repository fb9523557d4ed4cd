/*
 * Names the three user roles that can take part in approval.
 */
namespace Modelo 
{
	public enum EN_TipoUsuarioAprovacao 
	{
	    SUPERVISOR,
	    APROVADOR_SUPERVISOR,
	    APROVADOR_COMERCIAL
	}
}
