/*
 * Location levels; Client and Site alias the values 1 and 2.
 */
namespace Selvenor.Smartscan.Models
{
    public enum LocationTypeEnum
    {
        Location = 1,
        SubLocation = 2,
        Client = Location,
        Site = SubLocation
    }
}
