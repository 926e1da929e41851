// Stand-in for the Avalonia.SimpleRouter package (not served here): only HistoryRouter<T> with the
// members src/MiraDex.UI calls (constructor, CurrentViewModelChanged, GoTo<T>).
namespace Avalonia.SimpleRouter;

/// <summary>Navigates between view models built by a factory and announces each new current one.</summary>
public class HistoryRouter<TViewModelBase> where TViewModelBase : class
{
    private readonly Func<Type, TViewModelBase> _createViewModel;

    public HistoryRouter(Func<Type, TViewModelBase> createViewModel) => _createViewModel = createViewModel;

    public TViewModelBase? CurrentViewModel { get; private set; }

    public event Action<TViewModelBase>? CurrentViewModelChanged;

    /// <summary>Builds a T, makes it current and returns it so the caller can set its properties.</summary>
    public T GoTo<T>() where T : TViewModelBase
    {
        var viewModel = (T)_createViewModel(typeof(T));
        CurrentViewModel = viewModel;
        CurrentViewModelChanged?.Invoke(viewModel);
        return viewModel;
    }
}
