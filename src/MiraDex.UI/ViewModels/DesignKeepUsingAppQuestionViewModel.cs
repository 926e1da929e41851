/*
 * Provides a parameterless constructor that passes null for both base dependencies.
 */
namespace MiraDex.UI.ViewModels;

public class DesignKeepUsingAppQuestionViewModel : KeepUsingAppQuestionViewModel
{
    public DesignKeepUsingAppQuestionViewModel() : base(null, null)
    {
    }
}
