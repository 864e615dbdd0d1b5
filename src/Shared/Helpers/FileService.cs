/*
 * Saves byte arrays as files in the app's document folder and downloads bytes over HTTP, with one
 * shared instance in Current.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using RalmeFen.Helpers;

namespace Shared.Helpers
{
    public class FileService
    {
        public static FileService Current { get; } = new FileService();

        public class SavedFile
        {
            public string Path { get; set; }
        }

        public async Task<SavedFile> SaveFile(byte[] bytes, string name)
        {
            // Runs on every save and does nothing when the folder already exists.
            Directory.CreateDirectory(FilenameHelper.DocumentPath);
            var path = System.IO.Path.Combine(FilenameHelper.DocumentPath, name);
            // An existing file with the same name is overwritten.
            await File.WriteAllBytesAsync(path, bytes);
            return new SavedFile { Path = path };
        }

        public async Task<byte[]> DownloadFileFromUrl(string url)
        {
            using (var client = new HttpClient())
            {
                // A non-success HTTP status throws HttpRequestException.
                return await client.GetByteArrayAsync(url);
            }
        }
    }
}
