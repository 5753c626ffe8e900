/*
 * Folder targets numbered 1 to 6, passed to IDataManager.GetFoldersList.
 */
namespace Selvenor.Smartscan.Models
{
    public enum FolderTargetEnum
    {
        Group = 1,
        User = 2,
        Item = 3,
        Inspection = 4,
        Tenant = 5,
        Customer = 6
    }
}
