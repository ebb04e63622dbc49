/*
 * Three subscription periods as an enum, in order Week, Month, Year.
 */
namespace ELBELIA
{
    public enum SubscriptionType
    {
        Week,
        Month,
        Year
    }
}
