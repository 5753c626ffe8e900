/*
 * Implements IFileService over plain files in the app's personal folder, and resolves every bare
 * name through GetFilePath. Reads and writes are awaited stream calls. The existence check, the
 * listing and the delete run synchronously and are wrapped in completed tasks.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Selvenor.Smartscan.Droid;
using System.IO;
using System.Linq;
using System.Collections.Generic;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.FileService))]

namespace Selvenor.Smartscan.Droid.Services
{
    class FileService : IFileService
    {
        public Task<bool> ExistsAsync(string filename)
        {
            string path = GetFilePath(filename);
            bool exists = File.Exists(path); 
            return Task.FromResult(exists);
        }

        public async Task WriteTextAsync(string filename, string text)
        {
            string path = GetFilePath(filename);
            // File.CreateText truncates an existing file, so this replaces the content rather than
            // adding to it.
            using (StreamWriter writer = File.CreateText(path))
            {
                await writer.WriteAsync(text);
            }
        }
        
        public async Task AppendTextAsync(string filename, string text)
        {
            string path = GetFilePath(filename);
            // File.AppendText creates the file when it is missing.
            using (StreamWriter writer = File.AppendText(path))
            {
                await writer.WriteAsync(text);
            }
        }
        
        public async Task<string> ReadTextAsync(string filename)
        {
            string path = GetFilePath(filename);
            // File.OpenText throws FileNotFoundException when the file is missing.
            using (StreamReader reader = File.OpenText(path))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public Task<IEnumerable<string>> GetFilesAsync()
        {
            // The query is lazy: the folder is listed when the caller enumerates the result, not
            // when the task completes, and only bare names come back.
            IEnumerable<string> files = from filepath in Directory.EnumerateFiles(GetDocsFolder())
                select Path.GetFileName(filepath);
			
			return Task.FromResult(files);                    
        }
		
        public Task DeleteAsync(string filename)
        {
            // File.Delete does not throw when the file is already gone.
            File.Delete(GetFilePath(filename));
            return Task.FromResult(true);
        }
		
        string GetDocsFolder()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        string GetFilePath(string filename)
        {
            // Path.Combine returns filename itself when it is a rooted path, which bypasses the
            // docs folder.
            return Path.Combine(GetDocsFolder(), filename);
        }
    }
}
