/*
 * Creates a parameterless confirm view model whose Confirm is replaced with fixed sample texts and
 * the danger style, instead of the shared Constants.Confirm.
 */
using MiraDex.UI.Models;

namespace MiraDex.UI.ViewModels;

public class DesignConfirmViewModel : ConfirmViewModel
{
    public DesignConfirmViewModel()
    {
        Confirm = new ConfirmModel
        {
            Title = "Title",
            Content = "Content",
            YesTitle = "Yes",
            NoTitle = "No",
            IsDanger = true
        };
    }
}
