/*
 * Creates a sample instance with both dump options checked, passing null for all four base
 * constructor dependencies.
 */
using MiraDex.UI.Models;
using System.Text.Json;

namespace MiraDex.UI.ViewModels;

public class DesignCollectingFilesViewModel : CollectingFilesViewModel
{
    public DesignCollectingFilesViewModel() : base(null!, null!, null!, null!)
    {
        IsBsodDumpsChecked = true;
        IsCrashDumpsChecked = true;
    }
}
