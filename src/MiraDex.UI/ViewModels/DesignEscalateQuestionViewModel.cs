/*
 * Creates a parameterless escalation view model by passing a null logger.
 */
namespace MiraDex.UI.ViewModels;

public class DesignEscalateQuestionViewModel : EscalateQuestionViewModel
{
    public DesignEscalateQuestionViewModel() : base(null!)
    {
    }
}
