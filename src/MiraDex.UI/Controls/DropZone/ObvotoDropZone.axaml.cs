/*
 * Provides a file upload area that accepts files by drag and drop or through the platform file
 * picker, validates them, and keeps the accepted ones in Items. Both input paths pass local paths
 * to HandleDroppedFiles and then raise DropZoneItemChanged; the delete command removes an item and
 * raises the same event. The drag handlers switch between three pseudo-classes for styling. A
 * rejected file sets IsError and replaces the PART_TitleText text with an error message, and a
 * restartable timer restores both after five seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using MiraDex.UI.Utils;
using Avalonia.Threading;
using MiraDex.UI.Controls.TextBlock;

namespace MiraDex.UI.Controls.DropZone
{
    [PseudoClasses(
        ":drag-enter",
        ":drag-leave",
        ":dropped"
    )]
    public class ObvotoDropZone : TemplatedControl
    {
        #region Public Events
        
        public static readonly RoutedEvent<RoutedEventArgs> DropZoneItemChangedEvent =
            RoutedEvent.Register<ObvotoDropZone, RoutedEventArgs>(nameof(DropZoneItemChanged), RoutingStrategies.Direct);

        public event EventHandler<RoutedEventArgs> DropZoneItemChanged
        {
            add => AddHandler(DropZoneItemChangedEvent, value);
            remove => RemoveHandler(DropZoneItemChangedEvent, value);
        }
        
        #endregion

        #region Private Constants

        private const string DragEnterPseudoClasses = ":drag-enter";
        private const string DragLeavePseudoClasses = ":drag-leave";
        private const string DroppedPseudoClasses = ":dropped";
        /// <summary>
        /// Milliseconds, so the error state lasts five seconds after the most recent rejection.
        /// </summary>
        private const int ResetStatusTimerInterval = 5000;
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Limit in bytes. The default 5242880 is 5 × 1024 × 1024, which is 5 MiB. A file of
        /// exactly this size passes, since only larger lengths are rejected.
        /// </summary>
        public static readonly StyledProperty<long> FileSizeLimitProperty =
            AvaloniaProperty.Register<ObvotoDropZone, long>(nameof(FileSizeLimit), defaultValue: 5242880);
        public long FileSizeLimit
        {
            get => GetValue(FileSizeLimitProperty);
            set => SetValue(FileSizeLimitProperty, value);
        }


        /// <summary>
        /// This class never reads it; it is set to true on a rejection and cleared by the timer.
        /// </summary>
        public static readonly StyledProperty<bool> IsErrorProperty =
            AvaloniaProperty.Register<ObvotoDropZone, bool>(nameof(IsError));
        public bool IsError
        {
            get => GetValue(IsErrorProperty);
            set => SetValue(IsErrorProperty, value);
        }
        
        /// <summary>
        /// Each ObvotoDropZone starts with its own empty collection unless Items is assigned.
        /// </summary>
        public static readonly StyledProperty<ObservableCollection<ObvotoDropZoneItemModel>> ItemsProperty =
            AvaloniaProperty.Register<ObvotoDropZone, ObservableCollection<ObvotoDropZoneItemModel>>(
                nameof(Items),
                new ObservableCollection<ObvotoDropZoneItemModel>());
        public ObservableCollection<ObvotoDropZoneItemModel> Items
        {
            get => GetValue(ItemsProperty);

            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// Each incoming file is checked against the current count, and that count grows as files
        /// are accepted within the same batch.
        /// </summary>
        public static readonly StyledProperty<int> MaxItemProperty =
            AvaloniaProperty.Register<ObvotoDropZone, int>(nameof(MaxItem), defaultValue: 3);
        public int MaxItem
        {
            get => GetValue(MaxItemProperty);

            set => SetValue(MaxItemProperty, value);
        }

        /// <summary>
        /// A semicolon-separated list compared exactly with the lowercased FileInfo.Extension, so
        /// entries need a leading dot and lowercase letters, as in ".pdf;.png". With the default
        /// empty string the split yields one empty entry, so only files without an extension pass.
        /// </summary>
        public static readonly StyledProperty<string> ExtensionsProperty =
            AvaloniaProperty.Register<ObvotoDropZone, string>(nameof(Extensions), string.Empty);
        public string Extensions
        {
            get => GetValue(ExtensionsProperty);

            set => SetValue(ExtensionsProperty, value);
        }
        
        #endregion

        #region Private Fields

        private readonly string _filePickerTitle;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
        /// </summary>
        private readonly Timer _resetStatusTimer;
        private ObvotoTextBlock? _titleTextControl;
        #endregion
        public ObvotoDropZone()
        {
            // Makes the control its own binding source, so template bindings such as the button
            // commands resolve against this class's methods and properties.
            DataContext = this;
            // Listening to bubbled as well as direct events lets drags over child elements of the
            // template reach these handlers.
            AddHandler(DragDrop.DragEnterEvent, DropArea_DragEnter, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            AddHandler(DragDrop.DragLeaveEvent, DropArea_DragLeave, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            AddHandler(DragDrop.DropEvent, DropArea_Drop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            // Falls back to an empty title when the resource is missing.
            _filePickerTitle = LanguageUtils.GetLanguageResource<string>("DropZoneTitleText") ?? string.Empty;
            // Replaces the shared default collection from ItemsProperty with one that this
            // instance owns.
            SetCurrentValue(ItemsProperty, new ObservableCollection<ObvotoDropZoneItemModel>());
            _resetStatusTimer = new Timer(ResetStatusTimerInterval);
            _resetStatusTimer.Elapsed += ResetStatusTimerOnElapsed;
        }
        
        /// <summary>
        /// This method will be executed by XAML when click on upload file button
        /// </summary>
        /// <param name="sender"></param>
        public async Task SelectFileButtonCommand(object sender)
        {
            // Returns silently when the control is not attached to a visual tree that has a
            // TopLevel.
            var top = TopLevel.GetTopLevel(this);
            if (top == null) return;

            var provider = top.StorageProvider;
            // The picker applies no extension or size filter; all validation happens in
            // HandleDroppedFiles.
            var result = await provider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = _filePickerTitle,
                AllowMultiple = true
            });
            // An empty result, for example from a cancelled picker, changes nothing and raises no
            // event. Otherwise the event is raised even when every chosen file was rejected.
            if (result.Count >= 1)
            {
                HandleDroppedFiles(result.Select(x => x.Path.LocalPath));

                var routedEventArgs = new RoutedEventArgs(DropZoneItemChangedEvent);
                RaiseEvent(routedEventArgs);
            }
        }
        
        /// <summary>
        /// This method will be executed by XAML when click on delete item button in ItemTemplate in ObvotoDropZone
        /// </summary>
        /// <param name="sender"></param>
        public void DeleteDropZoneItemButtonCommand(object? sender)
        {
            // Any sender that is not an item model is ignored without raising the event.
            if (sender is ObvotoDropZoneItemModel item)
            {
                Items.Remove(item);

                var routedEventArgs = new RoutedEventArgs(DropZoneItemChangedEvent);
                RaiseEvent(routedEventArgs);
            }
        }
        
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            
            #region Get parts
            
            // Left null when the template lacks this part; the status methods dereference it with
            // ! and require it to exist.
            _titleTextControl = e.NameScope.Find<ObvotoTextBlock>("PART_TitleText");
            
            #endregion
        }

        /// <summary>
        /// Stopping the timer makes each StartTimerToResetStatus produce one reset. The state is
        /// then changed on the UI thread, because Elapsed runs off it.
        /// </summary>
        private void ResetStatusTimerOnElapsed(object? source, ElapsedEventArgs e)
        {
            _resetStatusTimer.Stop();

            Dispatcher.UIThread.Invoke(() =>
            {
                IsError = false;
                _titleTextControl!.Text = LanguageUtils.GetLanguageResource<string>("DropZoneTitleText");
            });
        }

        /// <summary>
        /// Every rejected file calls this, so when a batch has several rejections the title ends up
        /// naming the last one. Stopping before starting restarts the five-second countdown from
        /// the latest rejection.
        /// </summary>
        private void StartTimerToResetStatus(string filename)
        {
            IsError = true;
            _titleTextControl!.Text = $"{filename} {LanguageUtils.GetLanguageResource<string>("DropZoneCouldNotUploadText")}";

            _resetStatusTimer.Stop();
            _resetStatusTimer.Start();
        }
        
        /// <summary>
        /// After each of the three drag handlers runs, exactly one of the three pseudo-classes is
        /// on.
        /// </summary>
        private void DropArea_DragEnter(object? sender, DragEventArgs e)
        {
            PseudoClasses.Set(DragEnterPseudoClasses, true);
            PseudoClasses.Set(DragLeavePseudoClasses, false);
            PseudoClasses.Set(DroppedPseudoClasses, false);

            // Copy is offered only when the drag carries file names; for other data the effect is
            // left unchanged.
            if (e.Data.Contains(DataFormats.FileNames))
            {
                e.DragEffects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        private void DropArea_DragLeave(object? sender, RoutedEventArgs e)
        {
            PseudoClasses.Set(DragEnterPseudoClasses, false);
            PseudoClasses.Set(DragLeavePseudoClasses, true);
            PseudoClasses.Set(DroppedPseudoClasses, false);
        }

        private void DropArea_Drop(object? sender, DragEventArgs e)
        {
            PseudoClasses.Set(DragEnterPseudoClasses, false);
            PseudoClasses.Set(DragLeavePseudoClasses, false);
            PseudoClasses.Set(DroppedPseudoClasses, true);

            if (e.Data.Contains(DataFormats.Files))
            {
                // GetFiles can return null; the empty array turns that into an empty batch.
                var files = e.Data.GetFiles() ?? Array.Empty<IStorageItem>();
                HandleDroppedFiles(files.Select(x => x.Path.LocalPath));

                // Raised whenever file data was present, whether or not any file was accepted.
                var routedEventArgs = new RoutedEventArgs(DropZoneItemChangedEvent);
                RaiseEvent(routedEventArgs);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks run in order count, existence, size, extension, then content hash, so the file is only read
        /// for hashing once the cheap checks pass. Each rejection calls StartTimerToResetStatus and
        /// continues with the next path.
        /// </summary>
        private void HandleDroppedFiles(IEnumerable<string> listFilePath)
        {
            var listExtensionsAllowed = Extensions.Split(";");
            // One MD5 instance serves the whole batch: ComputeHash starts a new digest on each
            // call, and the instance is disposed when the method returns.
            using var md5 = MD5.Create();
            foreach (var filePath in listFilePath)
            {
                // FileInfo.Length throws FileNotFoundException if the path no longer exists, so
                // existence is checked before it is read.
                var fileInfo = new FileInfo(filePath);

                #region Checks

                // Example: with the default MaxItem of 3 and an empty list, dropping five valid
                // files adds the first three and rejects the last two here.
                if (Items.Count >= MaxItem)
                {
                    StartTimerToResetStatus(fileInfo.Name);
                    
                    continue;
                }

                if (!fileInfo.Exists)
                {
                    StartTimerToResetStatus(fileInfo.Name);

                    continue;
                }

                if (fileInfo.Length > FileSizeLimit)
                {
                    StartTimerToResetStatus(fileInfo.Name);
                    
                    continue;
                }

                // Example: "Report.PDF" has the Extension ".PDF", which is lowered to ".pdf" and
                // matches an entry ".pdf".
                if (!listExtensionsAllowed.Any(x => x.Equals(fileInfo.Extension.ToLower())))
                {
                    StartTimerToResetStatus(fileInfo.Name);
                    
                    continue;
                }

                #endregion

                #region Add

                string hashString;
                using (var stream = File.OpenRead(fileInfo.FullName))
                {
                    // BitConverter.ToString joins the 16 digest bytes with dashes, so removing the
                    // dashes leaves a 32-character hex string.
                    var hashBytes = md5.ComputeHash(stream);

                    // very important to lower case, Obvoto API will not recognize if not lower case
                    hashString = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
                }

                // Duplicates are found by content, so the same file under another name or path is
                // rejected as well.
                if (Items.Any(x => x.Md5 == hashString))
                {
                    StartTimerToResetStatus(fileInfo.Name);

                    continue;
                }

                // FilePath stores the absolute path from FullName, not the path exactly as it was
                // received.
                var dropZoneItem = new ObvotoDropZoneItemModel
                {
                    FileName = fileInfo.Name,
                    FilePath = fileInfo.FullName,
                    Md5 = hashString
                };
                Items.Add(dropZoneItem);

                #endregion
            }
        }
    }
}
