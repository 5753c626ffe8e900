/*
 * Declares an asynchronous HTML-to-PDF conversion taking strings v1 and v2.
 */
using System.Threading.Tasks;

namespace Selvenor.Smartscan
{
    public interface IHtmlToPdf
    {
        Task HTMLtoPDF(string v1, string v2);
    }
}
