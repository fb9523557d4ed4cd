/*
 * Gives the two zoom directions, inward and outward.
 */
namespace Modelo 
{
	public enum EN_Zoom 
	{
		IN,
		OUT
	}
}
