/*
 * A designer-only update view model, preset to show the failed state.
 */
namespace MiraDex.UI.ViewModels;

public class DesignUpdateApplicationViewModel : UpdateApplicationViewModel
{
    public DesignUpdateApplicationViewModel() : base(null, null, null)
    {
        IsUpdateApplicationFailed = true;
    }
}
