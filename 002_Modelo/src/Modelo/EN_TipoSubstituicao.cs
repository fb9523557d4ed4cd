/*
 * Chooses whether substitution is keyed by origin state or by substitution group.
 */
namespace Modelo 
{
	public enum EN_TipoSubstituicao 
	{
        ESTADO_ORIGEM,
        GRUPO_SUBSTITUICAO
    }
}
