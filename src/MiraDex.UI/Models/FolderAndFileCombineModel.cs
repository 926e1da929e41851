/*
 * Observable tree node for a file or folder listing; folders hold children in SubItems, and each
 * child is another node of this type.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace MiraDex.UI.Models
{
    public partial class FolderAndFileCombineModel : ObservableObject
    {
        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private string _type;

        [ObservableProperty]
        private string _fullPath;

        [ObservableProperty]
        private int _level;

        [ObservableProperty]
        private double _size;

        [ObservableProperty]
        private string _sizeLabel;

        [ObservableProperty]
        private bool _isFolder;

        [ObservableProperty]
        private bool _isCanDelete;

        /// <summary>
        /// Starts as an empty collection, so a node built with the first constructor can take
        /// children without further setup.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<FolderAndFileCombineModel> _subItems = [];

        /// <summary>
        /// Leaves SubItems as the empty collection from its initializer, which suits files and
        /// folders that have no children yet. Assigning through the generated properties raises
        /// change notifications, but nothing is subscribed during construction.
        /// </summary>
        public FolderAndFileCombineModel(
            string name,
            double size,
            string sizeLabel,
            string type,
            string fullPath,
            int level,
            bool isFolder,
            bool isCanDelete)
        {
            Name = name;
            Size = size;
            SizeLabel = sizeLabel;
            Type = type;
            FullPath = fullPath;
            Level = level;
            IsFolder = isFolder;
            IsCanDelete = isCanDelete;
        }

        /// <summary>
        /// Replaces the default collection with the caller's instance rather than copying it, so
        /// later changes to that collection show up in this node's children.
        /// </summary>
        public FolderAndFileCombineModel(
            string name,
            double size,
            string sizeLabel,
            string type,
            string fullPath,
            int level,
            bool isFolder,
            bool isCanDelete,
            ObservableCollection<FolderAndFileCombineModel> subItems)
        {
            Name = name;
            Size = size;
            SizeLabel = sizeLabel;
            Type = type;
            FullPath = fullPath;
            Level = level;
            IsFolder = isFolder;
            IsCanDelete = isCanDelete;
            SubItems = subItems;
        }

        /// <summary>
        /// Sets every string to empty so bindings never see null. Numbers and flags keep their
        /// defaults of zero and false. Assigning the field directly skips notification, which is
        /// harmless here because nothing is listening yet.
        /// </summary>
        public FolderAndFileCombineModel()
        {
            _subItems = [];
            Name = string.Empty;
            Type = string.Empty;
            FullPath = string.Empty;
            SizeLabel = string.Empty;
        }
    }
}
