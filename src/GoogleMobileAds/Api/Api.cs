/*
 * Enums for banner placement on screen and a user's gender.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1
    }

    public enum Gender
    {
        Unknown,
        Male,
        Female,
    };
}
