/*
 * Builds an in-memory tree of the support-info temp directory, lets the user remove items from
 * that tree, and deletes the queued paths from disk only when changes are saved. InitializeData
 * resets the deletion state and calls GetFilesAndFolders, which recurses through the directory,
 * sums folder sizes and passes a can-delete flag from each folder to its children, checked against
 * a list of protected path suffixes. DeleteFolderOrFile removes the selected node from Folders or
 * from its parent's SubItems, subtracts its size from every ancestor, and queues it in
 * ListItemDeleted. SaveChanges deletes the queued paths and closes the window. Confirm dialogs and
 * toasts open as modal children of windows found by their Name ("ViewFiles" or "Main"), and
 * IsOverlay stays true while a confirm dialog is open.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using MiraDex.Core;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using MiraDex.UI.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MiraDex.UI.ViewModels;

public partial class ViewFilesViewModel : ViewModelBase
{
    #region Constants

    /// <summary>
    /// Pixel offsets and widths that DisplayMessageBox uses to place a toast near the bottom centre
    /// of its owner window; names longer than MaxLengthDisplayFileName are shortened with a middle
    /// ellipsis in the toast text.
    /// </summary>
    private const int MarginBottomOfViewFiles = 101;
    private const int MarginBottomOfMainWindow = 50;
    private const int MaxLengthDisplayFileName = 23;
    private const int WidthOfToast = 380;

    #endregion

    #region Fields

    /// <summary>
    /// The three confirm definitions that ShowConfirmDialog looks up by Key; the RemoveFileFolder
    /// entry is mutated there, so its Title keeps the last formatted name.
    /// </summary>
    private readonly List<ConfirmModel> _confirms;
    /// <summary>
    /// Relative path suffixes matched with EndsWith against full paths; a match clears the
    /// can-delete flag for that item and, through the inherited flag, for everything beneath it.
    /// </summary>
    private readonly List<string> _fileFolderNotDeletes;

    #endregion

    #region Observable properties

    [ObservableProperty] private CreateTempDirectoryUseCaseResponse? _currentWorkingTempDirectory;
    [ObservableProperty] private ObservableCollection<FolderAndFileCombineModel> _folders;
    [ObservableProperty] private bool _isDeleted;
    [ObservableProperty] private FolderAndFileCombineModel? _itemSelected;
    [ObservableProperty] private List<FolderAndFileCombineModel> _listItemDeleted;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isOverlay;

    #endregion

    #region Initialize

    public ViewFilesViewModel()
    {
        _confirms =
        [
            new ConfirmModel
            {
                Content = LanguageUtils.GetLanguageResource("ConfirmRemoveFileFolderContentWarning"),
                Title = string.Empty,
                NoTitle = LanguageUtils.GetLanguageResource("CancelButtonText"),
                YesTitle = LanguageUtils.GetLanguageResource("ConfirmRemoveFileFolderYesTitle"),
                Key = Common.ConfirmKey.RemoveFileFolder,
                IsDanger = true
            },
            new ConfirmModel
            {
                Content = LanguageUtils.GetLanguageResource("ConfirmDiscardChangesContent"),
                Title = LanguageUtils.GetLanguageResource("ConfirmDiscardChangesTitle"),
                NoTitle = LanguageUtils.GetLanguageResource("CancelButtonText"),
                YesTitle = LanguageUtils.GetLanguageResource("ConfirmDiscardChangesYesTitle"),
                Key = Common.ConfirmKey.DiscardChanges,
                IsDanger = true
            },
            new ConfirmModel
            {
                Content = LanguageUtils.GetLanguageResource("ConfirmRestoreChangesContent"),
                Title = LanguageUtils.GetLanguageResource("ConfirmRestoreChangesTitle"),
                NoTitle = LanguageUtils.GetLanguageResource("CancelButtonText"),
                YesTitle = LanguageUtils.GetLanguageResource("ConfirmRestoreChangesYesTitle"),
                Key = Common.ConfirmKey.RestoreChanges,
                IsDanger = false
            }
        ];

        _fileFolderNotDeletes =
        [
            $"SupportInfo{Constants.PathSeparator}Applications.log",
            $"SupportInfo{Constants.PathSeparator}Applications64bit.log",
            $"SupportInfo{Constants.PathSeparator}Devices.log",
            $"SupportInfo{Constants.PathSeparator}DXDiagInfo.txt",
            $"SupportInfo{Constants.PathSeparator}Processes.log",
            $"SupportInfo{Constants.PathSeparator}SystemInfo.log",
            $"SupportInfo{Constants.PathSeparator}USBTree.txt",
            $"SupportInfo{Constants.PathSeparator}UsbTreeView.xml",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}4KCaptureUtility{Constants.PathSeparator}Log",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}CameraHub{Constants.PathSeparator}logs",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}ControlCenter{Constants.PathSeparator}Log",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}Reporter{Constants.PathSeparator}logs",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}StreamDeck{Constants.PathSeparator}logs",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}VideoCapture{Constants.PathSeparator}Log",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}Volume Controller",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}Obvoto{Constants.PathSeparator}WaveLink{Constants.PathSeparator}logs",
            $"SupportInfo{Constants.PathSeparator}AppData{Constants.PathSeparator}obs-studio{Constants.PathSeparator}logs",
            $"SupportInfo{Constants.PathSeparator}ControlCenter",
            $"SupportInfo{Constants.PathSeparator}CameraHub",
            $"SupportInfo{Constants.PathSeparator}WaveLink",
            $"SupportInfo{Constants.PathSeparator}StreamDeck",
            $"SupportInfo{Constants.PathSeparator}ioreg",
            $"SupportInfo{Constants.PathSeparator}system_profiler.spx"
        ];

        _folders = [];
        _listItemDeleted = [];
    }

    #endregion

    #region Commands

    [RelayCommand]
    private async Task InitializeData()
    {
        // Skips file system access when the view is rendered in the designer previewer.
        if (Design.IsDesignMode)
        {
            return;
        }

        var path = CurrentWorkingTempDirectory?.SupportInfoDirectoryPath ?? string.Empty;

        if (string.IsNullOrEmpty(path))
        {
            Folders = [];
            return;
        }

        // Clears the pending removals before rebuilding, so items queued against a previous tree
        // are never passed to SaveChanges.
        IsDeleted = false;
        ListItemDeleted = [];
        // The root's children start at level 0 with an inherited flag of true, so at the top level
        // only the protected list decides whether an item can be deleted.
        Folders = await GetFilesAndFolders(path, 0, true);
        return;
    }

    /// <summary>
    /// Returns one model per child of path, with folders first and then files. Each folder carries
    /// its recursive size and a SubItems tree built with level + 1 and the folder's own can-delete
    /// flag.
    /// </summary>
    private async Task<ObservableCollection<FolderAndFileCombineModel>> GetFilesAndFolders(string path, int level,
        bool isParentCanDelete)
    {
        var output = new ObservableCollection<FolderAndFileCombineModel>();
        var files = Directory.GetFiles(path);
        var folders = Directory.GetDirectories(path);

        if (files.Length == 0 && folders.Length == 0)
        {
            return output;
        }

        foreach (var item in folders)
        {
            // Once a parent is not deletable, its children get false without checking the list.
            // For example, if "SupportInfo/WaveLink" matches, "SupportInfo/WaveLink/a.log" is also
            // false.
            var isCanDelete = isParentCanDelete ? !_fileFolderNotDeletes.Any(x => item.EndsWith(x)) : isParentCanDelete;
            var dirInfo = new DirectoryInfo(item);
            // Sums the lengths of all files in the whole subtree on a worker thread. Each nested
            // folder computes its own total, so a file counts toward every ancestor folder's size.
            var dirSize = await Task.Run((() => dirInfo.EnumerateFiles("*", SearchOption.AllDirectories)
                .Sum(file => file.Length)));

            output.Add(
                new FolderAndFileCombineModel(dirInfo.Name, 
                    dirSize, 
                    GetSizeLabel(dirSize), 
                    Common.FileType.FileFolder,
                    item, 
                    level,
                    true, 
                    isCanDelete, 
                    await GetFilesAndFolders(item, level + 1, isCanDelete)));
        }

        // Files use the same level as sibling folders and the same inherited-flag rule, but have
        // no SubItems.
        foreach (var item in files)
        {
            var fileInfo = new FileInfo(item);

            output.Add(new FolderAndFileCombineModel(
                fileInfo.Name,
                fileInfo.Length,
                GetSizeLabel(fileInfo.Length),
                GetTypeFileName(fileInfo.Extension),
                item,
                level,
                false,
                isParentCanDelete ? !_fileFolderNotDeletes.Any(x => item.EndsWith(x)) : isParentCanDelete));
        }

        return output;
    }

    /// <summary>
    /// Maps known extensions to display type names and returns any other extension unchanged.
    /// </summary>
    private string GetTypeFileName(string extension)
    {
        return extension switch
        {
            Common.Extension.TextDocument => Common.FileType.TextDocument,
            Common.Extension.TXTFile => Common.FileType.TXTFile,
            Common.Extension.JSONFile => Common.FileType.JSONFile,
            Common.Extension.EventLog => Common.FileType.EventLog,
            Common.Extension.CSV => Common.FileType.CSV,
            Common.Extension.XML => Common.FileType.XML,
            Common.Extension.SystemInformationFile => Common.FileType.SystemInformationFile,
            Common.Extension.BINFile => Common.FileType.BINFile,
            _ => extension
        };
    }

    /// <summary>
    /// Divides by 1024 while the rounded quotient is at least 1. Math.Round rounds half to even, so
    /// 512 gives 0.5, which rounds to 0, and the result is "512 bytes". 513 gives about 0.501,
    /// which rounds to 1, so the result is "0.5 KB". 1536 becomes "1.5 KB". Zero gives "0 bytes".
    /// </summary>
    private string GetSizeLabel(double size)
    {
        List<string> sizeUnits = ["bytes", "KB", "MB", "GB", "TB"];
        var n = 0;

        while (Math.Round(size / 1024) >= 1)
        {
            size /= 1024;
            n++;
        }

        return $"{Math.Round(size, 2)} {sizeUnits[n]}";
    }

    [RelayCommand]
    private async Task DeleteFolderOrFile()
    {
        if (ItemSelected == null)
        {
            return;
        }

        // Top-level items sit directly in Folders, so they are removed there with no ancestor
        // sizes to adjust.
        if (ItemSelected.Level == 0)
        {
            var message = string.Format(LanguageUtils.GetLanguageResource("ToastRemoveFileFolder"),
                ItemSelected.Name.Length > MaxLengthDisplayFileName
                    ? StringUtils.EllipsisMiddle(ItemSelected.Name, 14, 6)
                    : ItemSelected.Name);

            ListItemDeleted.Add(ItemSelected);
            Folders.Remove(ItemSelected);
            IsDeleted = true;
            await DisplayMessageBox(message, true);
        }

        // For a level-0 item that is still selected, the parent lookup below takes the whole path
        // and finds no match, because the item was just removed from Folders, so the method
        // returns there.
        if (ItemSelected == null)
        {
            return;
        }

        // The path is split and then rebuilt segment by segment to walk down from the top-level
        // ancestor to the selected item. For example, with Level 2, ".../SupportInfo/A/B/c.log"
        // gives pathParents ".../SupportInfo/A" and restOfPath [B, c.log].
        var path = ItemSelected.FullPath.Split(Constants.PathSeparator);

        var pathParents = path.Take(path.Length - ItemSelected.Level);
        var restOfPath = path.Skip(path.Length - ItemSelected.Level).Take(ItemSelected.Level);

        var pathDirectories = string.Join(Constants.PathSeparator, pathParents ?? []);
        // The top-level ancestor, which is the start of the downward walk.
        var parent =
            Folders.FirstOrDefault(x =>
                x.FullPath.Equals(pathDirectories));

        if (parent == null)
        {
            return;
        }

        foreach (var dir in restOfPath)
        {
            if (parent == null || ItemSelected == null)
            {
                return;
            }

            // Every ancestor on the way down, including the direct parent, loses the item's size
            // and gets a new label. In the example, A is reduced in the first pass and B in the
            // second.
            parent.Size -= ItemSelected.Size;
            parent.SizeLabel = GetSizeLabel(parent.Size);
            pathDirectories = Path.Combine(pathDirectories, dir);

            // The walk reaches the item when the rebuilt path equals its FullPath exactly; the
            // item is then removed from the current parent's SubItems.
            if (pathDirectories.Equals(ItemSelected.FullPath))
            {
                var message = string.Format(LanguageUtils.GetLanguageResource("ToastRemoveFileFolder"),
                    ItemSelected.Name.Length > MaxLengthDisplayFileName
                        ? StringUtils.EllipsisMiddle(ItemSelected.Name, 14, 6)
                        : ItemSelected.Name);

                ListItemDeleted.Add(ItemSelected);
                parent.SubItems.Remove(ItemSelected);
                IsDeleted = true;
                await DisplayMessageBox(message, true);
            }

            // The selection is checked again after the awaited toast, and the walk stops once it
            // is null.
            if (ItemSelected == null)
            {
                break;
            }

            // Moves one level down to the child whose path matches the segments combined so far.
            parent =
                parent.SubItems.FirstOrDefault(x =>
                    x.FullPath.Equals(pathDirectories));
        }
    }

    [RelayCommand]
    private async Task SaveChanges()
    {
        // Directory.Delete is recursive. The existence checks skip paths that are already gone,
        // such as a file queued inside a folder that was deleted earlier in this loop. An IO
        // exception propagates and leaves ListItemDeleted uncleared.
        foreach (var item in ListItemDeleted)
        {
            if (item.IsFolder)
            {
                if (Directory.Exists(item.FullPath))
                {
                    Directory.Delete(item.FullPath, true);
                }
            }
            else
            {
                if (File.Exists(item.FullPath))
                {
                    File.Delete(item.FullPath);
                }
            }
        }

        // The queue is cleared before the window closes, and the toast then appears over the main
        // window because isConfirmDialog is false.
        ListItemDeleted = [];
        CloseDialog();
        await DisplayMessageBox(LanguageUtils.GetLanguageResource("ToastSaveChanges"), false);
    }

    [RelayCommand]
    private void Close()
    {
        CloseDialog();
    }

    [RelayCommand]
    private void Browse()
    {
        var path = CurrentWorkingTempDirectory?.SupportInfoDirectoryPath ?? string.Empty;

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // With UseShellExecute, the operating system shell opens the directory in its default
        // handler.
        var processStartInfo = new ProcessStartInfo
        {
            UseShellExecute = true,
            FileName = path,
            Verb = "open"
        };

        Process.Start(processStartInfo);
    }

    [RelayCommand]
    private async Task ShowConfirmDialog(string key)
    {
        // Confirm dialogs need a desktop lifetime and an open "ViewFiles" window as owner;
        // otherwise nothing is shown.
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return;
        }

        var viewFilesWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("ViewFiles"));

        if (viewFilesWindow == null)
        {
            return;
        }

        // The chosen model is stored in the shared static Common.Constants.Confirm. An unknown key
        // leaves it null and no dialog opens.
        Common.Constants.Confirm = _confirms.Find(x => !string.IsNullOrEmpty(x.Key) && x.Key.Equals(key));

        if (Common.Constants.Confirm == null)
        {
            return;
        }

        // Only the remove confirmation gets a title, built from the selected item's name, and it
        // overwrites the shared model's Title.
        if (key.Equals(Common.ConfirmKey.RemoveFileFolder) && ItemSelected != null)
        {
            Common.Constants.Confirm.Title = string.Format(LanguageUtils.GetLanguageResource("ConfirmRemoveFileFolderTitle"),
                ItemSelected.Name);
        }

        var dialog = new ConfirmWindow();

        // The overlay is set before the modal opens and cleared only when it closes, so it covers
        // the ViewFiles window for the dialog's whole lifetime.
        dialog.Closed += (_, _) =>
        {
            IsOverlay = false;
        };

        IsOverlay = true;
        await dialog.ShowDialog(viewFilesWindow);
    }

    #endregion

    #region Functions

    private void CloseDialog()
    {
        // Returns quietly if there is no desktop lifetime or no window named "ViewFiles".
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return;
        }

        var viewFilesWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("ViewFiles"));

        if (viewFilesWindow == null)
        {
            return;
        }

        // Closing goes through the UI dispatcher, so the window is closed on the UI thread
        // whichever thread calls this.
        Dispatcher.UIThread.Invoke(viewFilesWindow.Close);
    }

    private async Task DisplayMessageBox(string content, bool isConfirmDialog)
    {
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
        {
            return;
        }

        // A window named "Main" is required even when the toast is anchored to ViewFiles; without
        // it no toast is shown.
        var mainWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
        var viewFilesWindow = desktop.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("ViewFiles"));

        if (mainWindow == null)
        {
            return;
        }

        var toastViewModel = Ioc.Default.GetRequiredService<ToastViewModel>();
        toastViewModel.Label = content;

        var toast = new ToastWindow
        {
            DataContext = toastViewModel
        };

        // A remove toast is anchored to ViewFiles when that window exists and otherwise falls back
        // to the main window.
        if (isConfirmDialog && viewFilesWindow != null)
        {
            var viewFilesWindowPosition = viewFilesWindow.Position;

            // Centres the toast horizontally and places it MarginBottomOfViewFiles pixels above
            // the bottom of the window. For example, with X=100 and Width=800, X becomes 100 +
            // (400 - 190) = 310.
            toast.Position = new PixelPoint(
                viewFilesWindowPosition.X + (int)(viewFilesWindow.Width / 2 - WidthOfToast / 2),
                viewFilesWindowPosition.Y + (int)(viewFilesWindow.Height - MarginBottomOfViewFiles));

            // ShowDialog is awaited, so the calling command does not continue until the toast
            // closes.
            await toast.ShowDialog(viewFilesWindow);
        }
        else
        {
            var mainWindowPosition = mainWindow.Position;

            toast.Position = new PixelPoint(
                mainWindowPosition.X + (int)(mainWindow.Width / 2 - WidthOfToast / 2),
                mainWindowPosition.Y + (int)(mainWindow.Height - MarginBottomOfMainWindow));

            await toast.ShowDialog(mainWindow);
        }
    }

    #endregion
}
