/*
 * Stores and locates the programme PDF in one of two fixed document files, picked by the english
 * flag. It uses the document-file calls of IFileSystemService rather than the JSON storage of its
 * base class.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Evdevan.Campusbuss.Client;
using Xamarin.Forms;
using System.Net.Http;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;

namespace PriroBex.Core.DataAccess
{
    public class KalasDao : FileSystemDAOBase
    {
        static readonly string KalasPdfProgramSvPath = "kalas_program.pdf";
        static readonly string KalasPdfProgramEnPath = "kalas_program_en.pdf";

        /// <summary>
        /// Runs an empty delegate, so logout leaves both PDF files in place.
        /// </summary>
        public override async Task CleanOnLogoutAsync()
        {
            await Task.Run(() =>
            {
            });
        }

        public bool HasPdfProgram(bool english)
        {
            var fileSystemService = DependencyService.Get<IFileSystemService>();
            var path = english ? KalasPdfProgramEnPath : KalasPdfProgramSvPath;
            return fileSystemService.DocumentFileExists(path);
        }

        public DateTime? GetPdfProgramLastModifiedDate(bool english)
        {
            var fileSystemService = DependencyService.Get<IFileSystemService>();
            var path = english ? KalasPdfProgramEnPath : KalasPdfProgramSvPath;
            return fileSystemService.DocumentFileLastModified(path);
        }

        /// <summary>
        /// Writes the stream to the chosen file and returns its full path from
        /// GetPathForDocumentFile. The finally block disposes the stream even when saving throws,
        /// so the caller hands over ownership and must not use the stream afterwards.
        /// </summary>
        public async Task<string> SavePdfProgram(bool english, Stream stream)
        {
            try
            {
                var fileSystemService = DependencyService.Get<IFileSystemService>();
                var path = english ? KalasPdfProgramEnPath : KalasPdfProgramSvPath;
                await fileSystemService.SaveDocumentFileAsync(path, stream);
                return fileSystemService.GetPathForDocumentFile(path);
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// Uses the same english-flag choice of file name as the other methods here, so the path
        /// matches what SavePdfProgram wrote.
        /// </summary>
        public string GetPathForPdfProgram(bool english)
        {
            var fileSystemService = DependencyService.Get<IFileSystemService>();
            var path = english ? KalasPdfProgramEnPath : KalasPdfProgramSvPath;

            return fileSystemService.GetPathForDocumentFile(path);
        }
    }
}
