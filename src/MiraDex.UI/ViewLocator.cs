/*
 * Avalonia data template that turns a ViewModelBase into its view by type-name convention and sets
 * the view model as that view's DataContext.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Views;
using System;

namespace MiraDex.UI;

public class ViewLocator : IDataTemplate
{
    public bool Match(object? data)
    {
        return data is ViewModelBase;
    }

    public Control? Build(object? data)
    {
        if (data == null)
            return null;

        // Maps by naming convention, e.g. MiraDex.UI.ViewModels.SummaryViewModel becomes
        // MiraDex.UI.Views.SummaryView; every "ViewModel" in the name is replaced.
        var name = data.GetType().FullName!.Replace("ViewModel", "View");
        // Without an assembly-qualified name, this lookup finds only views in this assembly or the
        // core library.
        var type = Type.GetType(name);

        if (type != null)
        {
            var control = (Control)Activator.CreateInstance(type)!;
            control.DataContext = data;
            return control;
        }

        // When no view is found, the searched type name is shown as text instead of failing.
        return new TextBlock { Text = name };
    }
}
