/*
 * Gives UploadAndWaitViewModel a parameterless constructor that passes a console logger and null
 * for its three remaining arguments.
 */
using MiraDex.Plugins.Logger;

namespace MiraDex.UI.ViewModels;

public class DesignUploadAndWaitViewModel : UploadAndWaitViewModel
{
    public DesignUploadAndWaitViewModel() : base(new ConsoleLogger<UploadAndWaitViewModel>(), null, null, null)
    {
    }
}
