/*
 * Declares text file storage addressed by bare filename, covering existence, write, append, read,
 * listing and delete, all returning tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selvenor.Smartscan
{
    public interface IFileService
    {
        Task<bool> ExistsAsync(string filename);

        Task AppendTextAsync(string filename, string text);

        Task WriteTextAsync(string filename, string text);

        Task<string> ReadTextAsync(string filename);

        Task<IEnumerable<string>> GetFilesAsync();

        Task DeleteAsync(string filename);
    }
}
