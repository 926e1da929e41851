/*
 * Forwards UI input on the case selection screen to the CaseSelectionViewModel in DataContext, and
 * does nothing when DataContext is another type. Key handlers are added to the visual root on
 * attach and removed on detach. They track held keys in a set so that Ctrl or Meta plus S and F
 * runs the folder-dialog command. Card clicks pass the card's CommandParameter to navigation.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using MiraDex.UI.Controls.Card;
using MiraDex.UI.ViewModels;

namespace MiraDex.UI.Views;

public partial class CaseSelectionView : UserControl
{
    /// <summary>
    /// Keys are added on every KeyDown and removed on KeyUp or when the shortcut fires.
    /// </summary>
    private readonly HashSet<Key> _pressedKeys = new();

    /// <summary>
    /// Remembers the element the key handlers were added to, so detaching unsubscribes from that
    /// same element.
    /// </summary>
    private IInputElement? _keyRoot;

    public CaseSelectionView()
    {
        InitializeComponent();
        Focusable = true;

        AttachedToVisualTree += (_, _) =>
        {
            Focus();
            // Listening at the root lets the shortcut work without this control holding focus.
            if (this.GetVisualRoot() is IInputElement root)
            {
                _keyRoot = root;
                root.KeyDown += OnKeyDown;
                root.KeyUp += OnKeyUp;
            }
        };
        DetachedFromVisualTree += (_, _) =>
        {
            if (_keyRoot != null)
            {
                _keyRoot.KeyDown -= OnKeyDown;
                _keyRoot.KeyUp -= OnKeyUp;
                _keyRoot = null;
            }
            // Drops keys whose KeyUp was missed while detached, so one key alone cannot complete a
            // later shortcut.
            _pressedKeys.Clear();
        };
    }

    private void OnKeyUp(object? sender, KeyEventArgs e)
    {
        _pressedKeys.Remove(e.Key);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        UpdateSupportInfoFileSize();
    }

    private async void UpdateSupportInfoFileSize()
    {
        if (DataContext is not CaseSelectionViewModel viewModel) return;
        await viewModel.UpdateSupportInfoFileSizeCommand.ExecuteAsync(null);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        _pressedKeys.Add(e.Key);

        if (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))
        {
            // Order is free: with Ctrl held, pressing S then F fires on F's KeyDown, as does F
            // then S.
            if (_pressedKeys.Contains(Key.S) && _pressedKeys.Contains(Key.F))
            {
                // A repeated KeyDown of F re-adds only F, so holding the keys does not reopen the
                // dialog.
                _pressedKeys.Clear();
                if (DataContext is CaseSelectionViewModel viewModel)
                {
                    viewModel.OpenFolderDialogCommand.Execute(null);
                }
            }
        }
    }

    private void NavigateButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is ObvotoCard card)
        {
            if (DataContext is CaseSelectionViewModel viewModel)
            {
                viewModel.NavigateCommand.Execute(card.CommandParameter);
            }
        }
    }

    /// <summary>
    /// Runs the same command as the keyboard shortcut.
    /// </summary>
    private void PART_SaveButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is CaseSelectionViewModel viewModel)
        {
            viewModel.OpenFolderDialogCommand.Execute(null);
        }
    }
}
