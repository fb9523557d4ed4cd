/*
 * Tells whether price and stock are looked up for a customer or a seller.
 */
namespace Modelo 
{
    public enum EN_TypeConsultPriceStock 
    {
        COSTUMER,
        SELLER
    }
}
