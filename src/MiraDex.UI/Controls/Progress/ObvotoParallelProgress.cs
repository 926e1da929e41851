/*
 * Shows the progress of a collection split into groups, as one overall percentage bar plus one
 * card per group laid out three to a row and six to a page. When the template is applied, the
 * control finds its named parts and builds every card from DictionaryGroupState. It then adds page
 * dots and wires the previous and next buttons when there is more than one page. Progress reports
 * passed to UpdateProgressHandler run on the UI thread and are recorded once per state in a set.
 * Each recorded state updates the overall bar and the card of the group that holds it, which is
 * found through a map filled while the cards were built. DictionaryGroupState must be set before
 * the template is applied, because the cards are built only then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using MiraDex.Core;
using MiraDex.Core.Extensions;
using MiraDex.Core.WebSocket;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.Controls.DropZone;
using MiraDex.UI.Controls.Icons;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Extensions;
using MiraDex.UI.Utils;

namespace MiraDex.UI.Controls.Progress;

public class ObvotoParallelProgress : TemplatedControl
{
    public ObvotoParallelProgress()
    {
    }
    
    /// <summary>
    /// Maps each group to the states that must finish for it. The registered default is a single
    /// empty dictionary created once at registration, so every control that never sets the property
    /// reads that same instance.
    /// </summary>
    public static readonly StyledProperty<Dictionary<CollectGroupEnum, List<CollectStateEnum>>> DictionaryGroupStateProperty = 
        AvaloniaProperty.Register<ObvotoParallelProgress, Dictionary<CollectGroupEnum, List<CollectStateEnum>>>(nameof(DictionaryGroupState), new Dictionary<CollectGroupEnum, List<CollectStateEnum>>());
    
    public Dictionary<CollectGroupEnum, List<CollectStateEnum>> DictionaryGroupState
    {
        get => GetValue(DictionaryGroupStateProperty);
        set => SetValue(DictionaryGroupStateProperty, value);
    }
    
    public static readonly StyledProperty<int> MaxRowProperty = 
        AvaloniaProperty.Register<ObvotoParallelProgress, int>(nameof(MaxRow), 4);

    public int MaxRow
    {
        get => GetValue(MaxRowProperty);
        set => SetValue(MaxRowProperty, value);
    }
    
    /// <summary>
    /// Holds the states already reported as done. As a set, it lets UpdateProgressHandler drop a
    /// repeated report for the same state.
    /// </summary>
    private readonly HashSet<CollectStateEnum> _listCompletedState = new();
    
    /// <summary>
    /// Filled by GenerateContent with one entry per group. UpdateProgressHandler reads it to reach
    /// the controls it must change on a card.
    /// </summary>
    private readonly Dictionary<CollectGroupEnum, CardElements> _groupCardElements = new();
    
    /// <summary>
    /// Lists the page panels in build order; the index into this list is the page number that
    /// _currentPage and ChangePage use.
    /// </summary>
    private readonly List<StackPanel> _pages = [];
    private readonly List<Border> _pageDots = [];
    
    private const int CardsPerRow = 3;
    private const int CardsPerPage = 6;
    private const double CardWidth = 300d; 
    
    /// <summary>
    /// Counts groups whose states have all been reported. It rises once, at the report that
    /// completes the group, and feeds the "tasks completed" text.
    /// </summary>
    private int _completedGroupCount;
    private int _currentPage;

    private ObvotoProgressBar _progressBar;
    private StackPanel _uiContainerControl;
    private ObvotoTextBlock _progressText;
    private ObvotoTextBlock _tasksText;
    private Grid _paginationRow;
    private StackPanel _dotsContainer;
    private ObvotoIconButton _prevButton;
    private ObvotoIconButton _nextButton;
    
    /// <summary>
    /// Flattens the states of every group into one list, rebuilt on each access. Its Count is the
    /// denominator of the overall percentage.
    /// </summary>
    private List<CollectStateEnum> ListStateNeedToCollect => DictionaryGroupState.Values.SelectMany(x => x).ToList();
    
    /// <summary>
    /// Keeps the parts of one card that change after the build: the spinner, the checkmark badge,
    /// the status line and the coloured bottom strip.
    /// </summary>
    private record CardElements(ObvotoProgressRing Ring, Border CompletedIndicator, ObvotoTextBlock StatusText, Border BottomBar); 
    
    /// <summary>
    /// The sender must be a ProgressReport of CollectStateEnum; anything else returns at once. The
    /// work is invoked synchronously on the UI thread, because it writes to controls.
    /// </summary>
    public void UpdateProgressHandler(object sender)
    {
        if (sender is not ProgressReport<CollectStateEnum> progressReport) return;

        Dispatcher.UIThread.Invoke(() =>
        {
            // A state that is in no group, or that equals the enum's default value, produces
            // default here and is ignored.
            var completedState = ListStateNeedToCollect.FirstOrDefault(x => x == progressReport.AdditionContent);
            if (completedState == default) return;
            if (!_listCompletedState.Add(completedState)) return;

            // Worked example: with 3 of 8 states done, this gives 37.5. Math.Round rounds that
            // midpoint to the even 38, so the text reads "38%".
            var progressValue = _listCompletedState.Count * 100d / ListStateNeedToCollect.Count;
            _progressBar.Value = progressValue;
            _progressText.Text = $"{(int)Math.Round(progressValue)}%";

            // Picks the first group whose list contains the state. When no group matches, the
            // result is the default pair, whose Key is the enum default, and the next check
            // returns.
            var group = DictionaryGroupState.FirstOrDefault(x => x.Value.Exists(y => y == completedState));
            if (group.Key == default) return;

            if (!_groupCardElements.TryGetValue(group.Key, out var card)) return;
            
            // Counts how many states of this group are in the completed set. This count is the
            // numerator shown on the card, such as 2/3.
            var doneCount = group.Value.Count(x => _listCompletedState.Contains(x));

            // Only the report that completes the last state of a group reaches this branch.
            // Because repeats are rejected earlier, _completedGroupCount is raised at most once
            // for each distinct completion.
            if (doneCount == group.Value.Count) 
            {
                _completedGroupCount++;
                // The spinner and the checkmark share one panel, so hiding one and showing the
                // other swaps the icon in place.
                card.Ring.IsVisible = false;
                card.CompletedIndicator.IsVisible = true;
                card.BottomBar.Background = GetBrush("Green70");
                card.StatusText.Text = $"{LanguageUtils.GetLanguageResource("CollectingStatusCompleted")} {doneCount}/{group.Value.Count}";
                _tasksText.Text = $"{_completedGroupCount} of {DictionaryGroupState.Count} tasks completed";
            }
            else
            {
                card.BottomBar.Background = GetBrush("Blue40");
                card.StatusText.Text = $"{GetStatusPrefix(group.Key)} {doneCount}/{group.Value.Count}";
            }
        });
    }

    /// <summary>
    /// Each part is dereferenced right after lookup, so the template must supply all of them. Cards
    /// are built here from the property's current value; a later change to DictionaryGroupState
    /// does not rebuild them.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
            
        _uiContainerControl = e.NameScope.Find<StackPanel>("PART_Container");
        _progressBar = e.NameScope.Find<ObvotoProgressBar>("PART_ProgressBar");
        _progressText = e.NameScope.Find<ObvotoTextBlock>("PART_ProgressText");
        _tasksText = e.NameScope.Find<ObvotoTextBlock>("PART_TasksText");
        _paginationRow = e.NameScope.Find<Grid>("PART_PaginationRow");
        _dotsContainer = e.NameScope.Find<StackPanel>("PART_DotsContainer");
        _prevButton = e.NameScope.Find<ObvotoIconButton>("PART_PrevButton");
        _nextButton = e.NameScope.Find<ObvotoIconButton>("PART_NextButton");
        // Out-of-range targets are not checked here; ChangePage rejects them, so a click past
        // either end does nothing.
        _prevButton.Click += (_, _) => ChangePage(_currentPage - 1);
        _nextButton.Click += (_, _) => ChangePage(_currentPage + 1);
        _tasksText.Text = $"0 of {DictionaryGroupState.Count} tasks completed";
        
        GenerateContent();
    }
    
    /// <summary>
    /// Walks the dictionary in enumeration order. Worked example with 8 groups: indexes 0 and 3
    /// start rows on page 0, index 6 starts page 1 and its first row, and index 7 joins that row,
    /// giving pages of 6 and 2 cards.
    /// </summary>
    private void GenerateContent()
    {
        StackPanel? currentPage = null;
        StackPanel? currentRow = null;

        var index = 0;
        foreach (var item in DictionaryGroupState)
        {
            // Starts a new page every six cards. Only the first page created is visible; the
            // others stay hidden until ChangePage shows them.
            if (index % CardsPerPage == 0)
            {
                currentPage = new StackPanel
                {
                    Spacing = 0,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisible = _pages.Count == 0
                };
                _pages.Add(currentPage);
                _uiContainerControl.Children.Add(currentPage);
            }

            // Starts a row every three cards. Because six is a multiple of three, every page
            // boundary also starts a new row, so currentPage is already set when the row is added
            // to it.
            if (index % CardsPerRow == 0)
            {
                currentRow = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                currentPage.Children.Add(currentRow);
            }
            
            var groupText = LanguageUtils.GetLanguageResource("Collecting" + item.Key.ToEnumMember());
            var statusText = GetStatusPrefix(item.Key);

            var cardBorder = new Border
            {
                Width = CardWidth,
                Background = new SolidColorBrush(Color.FromRgb(24, 24, 24)), 
                BorderBrush = new SolidColorBrush(Color.FromArgb(26, 255, 255, 255)), 
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(16),
                Margin = new Thickness(8), 
                ClipToBounds = true, 
            };
            
            var cardGrid = new Grid();
            // The star row holds the card content and the fixed four-pixel row holds the coloured
            // bottom strip, which UpdateProgressHandler recolours.
            cardGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star)); 
            cardGrid.RowDefinitions.Add(new RowDefinition(4, GridUnitType.Pixel)); 

            var mainStack = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 12,
                Margin = new Thickness(20, 16),
                VerticalAlignment = VerticalAlignment.Center
            };

            var progressRing = new ObvotoProgressRing
            {
                IsIndeterminate = true,
                Size = ObvotoProgressSizeEnum.S,
                Variant = ObvotoProgressVariantEnum.Standard,
                Layer = 2,
            };
            
            var checkmarkIcon = new ObvotoIcon
            {
                Width = 12, Height = 12,
                Foreground = GetBrush("White100"),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            
            // The checkmark shape comes from a theme resource that must be a string of path data.
            // If it is not found, the badge shows no glyph.
            if (this.TryFindResource("IconCheckmark_M_Outlined", ActualThemeVariant, out var check) && check is string checkData)
            {
                checkmarkIcon.Data = checkData;
            }
            
            var completedIndicator = new Border
            {
                Width = 20,
                Height = 20,
                Background = GetBrush("Green70"), 
                CornerRadius = new CornerRadius(10),
                IsVisible = false, 
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = checkmarkIcon
            };

            var iconContainer = new Avalonia.Controls.Panel
            {
                Width = 20, 
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            
            iconContainer.Children.Add(progressRing);
            iconContainer.Children.Add(completedIndicator);

            var iconBorder = new Border
            {
                Width = 40, 
                Height = 40, 
                CornerRadius = new CornerRadius(99),
                Background = new SolidColorBrush(Color.FromArgb(13, 255, 255, 255)),
                VerticalAlignment = VerticalAlignment.Center,
                Child = iconContainer
            };
            
            var textStack = new StackPanel
            {
                Spacing = 4,
                VerticalAlignment = VerticalAlignment.Center
            };
            
            var titleText = new ObvotoTextBlock
            {
                Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
                Variant = ObvotoTextBlockVariantEnum.Heading,
                Size = ObvotoTextBlockSizeEnum.S,
                Weight = ObvotoTextBlockWeightEnum.Bold,
                Text = groupText
            };
            
            var subText = new ObvotoTextBlock
            {
                Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
                Variant = ObvotoTextBlockVariantEnum.Body,
                Size = ObvotoTextBlockSizeEnum.S,
                Color = ObvotoTextBlockColorEnum.Secondary, 
                Text = $"{statusText} 0/{item.Value.Count}"
            };
            
            textStack.Children.Add(titleText);
            textStack.Children.Add(subText);
            
            mainStack.Children.Add(iconBorder);
            mainStack.Children.Add(textStack);
            
            Grid.SetRow(mainStack, 0);
            
            var bottomBar = new Border
            {
                Height = 4,
                Background = GetBrush("Gray30") 
            };
            Grid.SetRow(bottomBar, 1);

            cardGrid.Children.Add(mainStack);
            cardGrid.Children.Add(bottomBar);

            cardBorder.Child = cardGrid;
            currentRow.Children.Add(cardBorder);
            
            // Registers this card's changeable parts under its group key. This is the link
            // UpdateProgressHandler relies on.
            _groupCardElements[item.Key] = new CardElements(
                Ring: progressRing,
                CompletedIndicator: completedIndicator,
                StatusText: subText,
                BottomBar: bottomBar);
            
            index++;
        }

        SetupPagination();
    }
    
    /// <summary>
    /// With one page or none, the pagination row is hidden and no dots are made. Otherwise one dot
    /// is created per page, and the first dot is highlighted to match the first page shown.
    /// </summary>
    private void SetupPagination()
    {
        if (_pages.Count <= 1)
        {
            _paginationRow.IsVisible = false; 
            return;
        }

        _paginationRow.IsVisible = true;

        for (var i = 0; i < _pages.Count; i++)
        {
            var dot = new Border
            {
                Width = 24, Height = 4, 
                CornerRadius = new CornerRadius(2),
                Background = GetBrush(i == 0 ? "White100" : "Gray40"),
                VerticalAlignment = VerticalAlignment.Center
            };
            _pageDots.Add(dot);
            _dotsContainer.Children.Add(dot);
        }
        
        UpdatePaginationState();
    }

    /// <summary>
    /// Ignores targets below zero, past the last page, or equal to the current page. Otherwise it
    /// hides the old page before showing the new one, so only one page is ever visible.
    /// </summary>
    private void ChangePage(int newPage)
    {
        if (newPage < 0 || newPage >= _pages.Count || newPage == _currentPage) return;

        _pages[_currentPage].IsVisible = false;

        _currentPage = newPage;
        _pages[_currentPage].IsVisible = true;
        UpdatePaginationState();
    }

    /// <summary>
    /// Highlights the dot for the current page. Previous is disabled on the first page and Next on
    /// the last; for example, with 2 pages on page 1, only Previous stays enabled.
    /// </summary>
    private void UpdatePaginationState()
    {
        for (var i = 0; i < _pageDots.Count; i++)
        {
            _pageDots[i].Background = GetBrush(i == _currentPage ? "White100" : "Gray40");
        }

        _prevButton.IsEnabled = _currentPage > 0;
        _nextButton.IsEnabled = _currentPage < _pages.Count - 1;
    }

    /// <summary>
    /// ZipFiles cards show the compressing wording and every other group shows the collecting
    /// wording, both when built and while in progress.
    /// </summary>
    private string GetStatusPrefix(CollectGroupEnum group)
    {
        return group switch
        {
            CollectGroupEnum.ZipFiles => LanguageUtils.GetLanguageResource("CollectingStatusCompressing"), //Compressing
            _ => LanguageUtils.GetLanguageResource("CollectingStatusCollecting") //Collecting
        };
    }

    /// <summary>
    /// The resource must be a Color rather than a brush, and a new brush is made on each call. A
    /// missing key or another resource type gives a transparent brush.
    /// </summary>
    private IBrush GetBrush(string resourceKey)
    {
        if (this.TryFindResource(resourceKey, ActualThemeVariant, out var resource) && resource is Color color) return new SolidColorBrush(color);
        return Brushes.Transparent;
    }
}
