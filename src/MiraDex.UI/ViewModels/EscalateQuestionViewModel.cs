/*
 * Keeps a typed logger received through its constructor and declares no properties or commands of
 * its own.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MiraDex.Core.Plugins.Logger;

namespace MiraDex.UI.ViewModels;

public partial class EscalateQuestionViewModel : ViewModelBase
{
    private readonly ILogger<EscalateQuestionViewModel> _logger;

    public EscalateQuestionViewModel(ILogger<EscalateQuestionViewModel> logger)
    {
        _logger = logger;
    }
}
