/*
 * Three consent states; UNKNOWN is zero, the default for unset fields.
 */
namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public enum VungleConsent
    {
        UNKNOWN = 0,
        ACCEPTED = 1,
        DENIED = 2,
    }
}
