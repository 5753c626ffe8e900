/*
 * Declares a file upload that returns any failure as an Exception.
 */
using System;
using System.Threading.Tasks;

namespace Selvenor.Smartscan.Services
{
    interface ICloudStorage
    {
        Task<Exception> Upload(string path, string filename, string hostPath = null, string hostFilename = null);
    }
}
