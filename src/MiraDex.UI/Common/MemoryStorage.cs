/*
 * Keeps application state that lasts across runs through AppStateUtil. The constructor first
 * registers each public property with the tracker and then loads stored values into this instance.
 * From then on, every setter stores the new value and immediately saves the whole object, so any
 * single assignment writes out all six values together.
 */
using MiraDex.Core.Plugins.Aws;
using MiraDex.Core.UseCases.CreateTempDirectory;
using MiraDex.Core.UseCases.UpdateApplication;
using MiraDex.UI.Models;
using MiraDex.UI.Utils;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MiraDex.UI.Common;

public class MemoryStorage
{
    private CreateTempDirectoryUseCaseResponse _currentWorkingTempDirectory;

    /// <summary>
    /// The only field with a non-null starting value; it stays an empty request until a loaded
    /// value or a setter replaces it.
    /// </summary>
    private S3BucketGetUploadUrlRequest _getUploadUrlRequest = new S3BucketGetUploadUrlRequest();

    private List<SuggestionModel> _suggestions;

    private bool? _isRemindUpdateApplication;

    private GetVersionApplicationResponse _versionInfomationApplication;

    private List<FolderAndFileCombineModel> _originFolderStructures;

    public MemoryStorage()
    {
        // Registration has to come before Load, which reads saved state back into this same
        // instance.
        AppStateUtil.Tracker.Configure<MemoryStorage>()
        .Property(x => x.CurrentWorkingTempDirectory, null)
        .Property(x => x.GetUploadUrlRequest, null)
        .Property(x => x.Suggestions, null)
        .Property(x => x.IsRemindUpdateApplication, null)
        .Property(x => x.VersionInfomationApplication, null)
        .Property(x => x.OriginFolderFolderStructures, null);

        AppStateUtil.Load(this);

    }

    public CreateTempDirectoryUseCaseResponse CurrentWorkingTempDirectory
    {
        get { return _currentWorkingTempDirectory; }
        set
        {
            _currentWorkingTempDirectory = value;
            AppStateUtil.Save(this);
        }
    }

    public S3BucketGetUploadUrlRequest GetUploadUrlRequest
    {
        get { return _getUploadUrlRequest; }
        set
        {
            _getUploadUrlRequest = value;
            AppStateUtil.Save(this);
        }
    }

    /// <summary>
    /// Save is called only from the setters, so after editing a list in place the property must be
    /// assigned again to trigger a save.
    /// </summary>
    public List<SuggestionModel> Suggestions
    {
        get { return _suggestions; }
        set
        {
            _suggestions = value;
            AppStateUtil.Save(this);
        }
    }

    /// <summary>
    /// Null until it is set or loaded, which is separate from an explicit true or false.
    /// </summary>
    public bool? IsRemindUpdateApplication
    {
        get { return _isRemindUpdateApplication; }
        set
        {
            _isRemindUpdateApplication = value;
            AppStateUtil.Save(this);
        }
    }

    public GetVersionApplicationResponse VersionInfomationApplication
    {
        get { return _versionInfomationApplication; }
        set
        {
            _versionInfomationApplication = value;
            AppStateUtil.Save(this);
        }
    }

    public List<FolderAndFileCombineModel> OriginFolderFolderStructures
    {
        get { return _originFolderStructures; }
        set
        {
            _originFolderStructures = value;
            AppStateUtil.Save(this);
        }
    }
}
