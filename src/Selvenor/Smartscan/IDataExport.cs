/*
 * Declares an export that yields a string; DataExport returns the backup path.
 */
using System.Threading.Tasks;

namespace Selvenor.Smartscan
{
    public interface IDataExport
    {
        Task<string> Process();
    }
}
