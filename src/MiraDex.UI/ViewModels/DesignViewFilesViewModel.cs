/*
 * Design-time data for the file view: two fixed folders, each holding two files.
 */
using MiraDex.Core;
using MiraDex.Core.Models;
using MiraDex.UI.Models;
using System.IO;

namespace MiraDex.UI.ViewModels
{
    public class DesignViewFilesViewModel : ViewFilesViewModel
    {
        public DesignViewFilesViewModel()
        {
            // Folders sit at level 0 and their files at level 1. File 4 cannot be deleted, so both
            // delete states are shown.
            Folders =
            [
                new FolderAndFileCombineModel(
                    "Folder 1",
                    1024,
                    "1 KB",
                    "File folder",
                    "C:\\Folder 1",
                    0,
                    true,
                    true,
                    [
                        new FolderAndFileCombineModel("File 1", 1024, "1 KB", "TXT File", "C:\\Folder 1\\File 1", 1, false, true),
                        new FolderAndFileCombineModel("File 2", 1024, "1 KB", "TXT File", "C:\\Folder 1\\File 2", 1, false, true)
                    ]
                ),
                new FolderAndFileCombineModel(
                    "Folder 2",
                    1024,
                    "1 KB",
                    "File folder",
                    "C:\\Folder 2",
                    0,
                    true,
                    true,
                    [
                        new FolderAndFileCombineModel("File 3", 1024, "1 KB", "TXT File", "C:\\Folder 2\\File 3", 1, false, true),
                        new FolderAndFileCombineModel("File 4", 1024, "1 KB", "TXT File", "C:\\Folder 2\\File 4", 1, false, false)
                    ]
                ),
            ];
        }
    }
}
