/*
 * Builds the analysis-result view's suggestion rows and drives submission of the user's choices.
 * OnLoaded takes the DataContext as the view model, BindingSuggestions fills each
 * SuggestionModel's derived fields, and DisplayContentSuggestionView then creates one bordered row
 * per suggestion. Each row splits its text into plain runs and markdown-style link buttons and has
 * Resolved/No change chips plus a show-more toggle for long text. Handlers find their model
 * through the DataContext set on each control and rebuild only that row at model.Index. Continue
 * either submits directly or asks through an escalation dialog, and Submit switches the sending UI
 * around the view model's SubmitCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.DependencyInjection;
using MiraDex.UI.Common;
using MiraDex.UI.Controls.Button;
using MiraDex.UI.Controls.TextBlock;
using MiraDex.UI.Models;
using MiraDex.UI.ViewModels;
using MiraDex.UI.Windows;

namespace MiraDex.UI.Views;

public partial class AnalysisResultView : UserControl
{
    /// <summary>
    /// Null until OnLoaded runs, or when the DataContext is not an AnalysisResultViewModel, so
    /// every handler checks it before use.
    /// </summary>
    private AnalysisResultViewModel _viewModel;
    /// <summary>
    /// Serves both as the text block's width and as the threshold that decides whether the measured
    /// text fits on one line.
    /// </summary>
    private readonly double _maxWidthOneLineText = 844;
    /// <summary>
    /// Row height for text wider than one line; longer text is clipped at this height with an
    /// ellipsis until show-more is used.
    /// </summary>
    private readonly double _heightWithExpand = 48;
    private readonly double _heightWithoutExpand = 24;
    private readonly string _colorWhiteFull = "#FFFFFF";
    /// <summary>
    /// Background of each row border and of the show-more and show-less icon buttons.
    /// </summary>
    private readonly string _colorGrayButton = "#232323";
    private readonly string _colorGrayText = "#151515";
    
    public AnalysisResultView()
    {
        InitializeComponent();
    }
    
    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        // A DataContext of another type gives null, and both calls below then return without
        // building anything.
        _viewModel = DataContext as AnalysisResultViewModel;

        // Must run before the rows are built, because row building reads ContentSuggestions,
        // Height and IsExpand computed here.
        BindingSuggestions();

        DisplayContentSuggestionView();
    }

    private void BindingSuggestions()
    {
        if (_viewModel == null || _viewModel.Suggestions == null)
        {
            return;
        }

        for (var i = 0; i < _viewModel.Suggestions.Count; i++)
        {
            var model = _viewModel.Suggestions[i];
            
            if (model == null || string.IsNullOrEmpty(model.Suggestion))
            {
                continue;
            }
            
            // Provisional position; DisplayContentSuggestionView overwrites it with the actual row
            // position.
            model.Index = i;
            model.ContentSuggestions = GetContentSuggestions(model.Suggestion);
            model.DisplaySuggestion = string.Join(string.Empty, model.ContentSuggestions.Select(x => x.Content));

            // Measured as one unwrapped line, so the width says how many lines of
            // _maxWidthOneLineText the text would need.
            var displayTextWidth = GetWidthText(model.DisplaySuggestion ?? string.Empty);
            
            // For example, a width of 1700 reaches 844 * 2 = 1688, so the row gets the show-more
            // toggle.
            model.IsExpand = displayTextWidth >= (_maxWidthOneLineText * 2);

            // Tracing the cases: 1700 expands and gets 48, 900 does not expand but exceeds 844 so
            // it still gets 48, and 500 gets 24.
            model.Height = model.IsExpand ? _heightWithExpand : displayTextWidth > _maxWidthOneLineText ? _heightWithExpand : _heightWithoutExpand; 
        }
    }

    /// <summary>
    /// Splits a suggestion into ordered pieces: plain text between links, and one link piece per
    /// [title](url) markup.
    /// </summary>
    private ObservableCollection<ContentSuggestion> GetContentSuggestions(string suggestion)
    {
        if (string.IsNullOrEmpty(suggestion))
        {
            return [];
        }

        var result = new ObservableCollection<ContentSuggestion>();

        var pattern = @"\[(?<title>[^\]]+)\]\((?<url>https?:\/\/[^\)]+)\)";
        var matches = Regex.Matches(suggestion, pattern);

        if (matches == null || matches.Count == 0)
        {
            // Text without any link markup becomes a single plain piece.
            result.Add(new ContentSuggestion
            {
                Content = suggestion,
                IsLink = false
            });

            return result;
        }

        var links = new List<ContentSuggestion>();
        
        foreach (Match match in matches)
        {
            var title = match.Groups["title"].Value;
            var url = match.Groups["url"].Value;

            links.Add(new ContentSuggestion
            {
                Content = title,
                Link = url,
                IsLink = true
            });
        }

        if (links.Count == 0)
        {
            return [];
        }
        
        var startIndex = 0;
        
        for (var i = 0; i < links.Count; i++)
        {
            // The exact markup is searched from the end of the previous link, so a repeated link
            // resolves to its own occurrence.
            var linkIndex = suggestion.IndexOf($"[{links[i].Content}]({links[i].Link})", startIndex);

            // A link at the very start of the text or right after another link adds no empty plain
            // piece.
            if (startIndex != linkIndex)
            {
                result.Add(new ContentSuggestion
                {
                    Content = suggestion[startIndex..linkIndex],
                    Link = string.Empty,
                    IsLink = false
                });
            }
            
            result.Add(new ContentSuggestion
            {
                Content = links[i].Content,
                Link = links[i].Link,
                IsLink = true
            });
            
            // Moves past the full markup so the next search and the trailing text start after this
            // link.
            startIndex = linkIndex + $"[{links[i].Content}]({links[i].Link})".Length;
            
            // Trailing text is handled only once, after the last link.
            if (i != links.Count - 1) continue;

            if (suggestion[startIndex..].Length > 0)
            {
                result.Add(new ContentSuggestion
                {
                    Content = suggestion[startIndex..],
                    Link = string.Empty,
                    IsLink = false
                });

                break;
            }
        }
        
        return result;
    }
    
    private void DisplayContentSuggestionView()
    {
        if (_viewModel == null || _viewModel.Suggestions == null)
        {
            return;
        }
        
        // Clearing first means a repeated load rebuilds the rows instead of appending duplicates.
        PART_SuggestionStackPanel.Children.Clear();

        foreach (var suggestion in _viewModel.Suggestions)
        {
            if (suggestion == null || suggestion.ContentSuggestions.Count == 0)
            {
                continue;
            }
            
            // Index is set to the row's real position in the panel, skipping empty suggestions, so
            // the chip and toggle handlers replace the correct child.
            suggestion.Index = PART_SuggestionStackPanel.Children.Count;
            PART_SuggestionStackPanel.Children.Add(AddChildStackPanel(suggestion));
        }
    }

    /// <summary>
    /// Creates a fresh row purely from the model's current state; the handlers call it again to
    /// replace a row whenever a chip or the show-more state changes.
    /// </summary>
    private Border AddChildStackPanel(SuggestionModel suggestion)
    {
        var contentBorder = new Border
        {
            Width = 1136,
            CornerRadius = CornerRadius.Parse("8"),
            BorderThickness = Thickness.Parse("1"),
            Padding = Thickness.Parse("20 12 20 12"),
            Margin = Thickness.Parse("0 0 0 8"),
            Background = Brush.Parse(_colorGrayButton)
        };
        
        // Height comes from the model: 24 or 48 clip wrapped text with an ellipsis, while NaN
        // after show-more lets the block size to its content.
        var contentSuggestionTextBlock = new ObvotoTextBlock
        {
            Width = _maxWidthOneLineText,
            Height = suggestion.Height,
            Variant = ObvotoTextBlockVariantEnum.Body,
            Size = ObvotoTextBlockSizeEnum.M,
            Weight = ObvotoTextBlockWeightEnum.Regular,
            Color = ObvotoTextBlockColorEnum.OnDark,
            Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
            TextTrimming = TextTrimming.CharacterEllipsis,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };

        var contentStackPanel = new StackPanel
        {
            Spacing = 12
        };
        
        var suggestionStackPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };
        
        foreach (var child in suggestion.ContentSuggestions)
        {
            if (child.IsLink)
            {
                var hyperlink = new ObvotoHyperlinkButton
                {
                    Content = child.Content,
                    Url = child.Link,
                    Variant = ObvotoTextBlockVariantEnum.Heading,
                    Size = ObvotoTextBlockSizeEnum.XS,
                    Color = ObvotoTextBlockColorEnum.Accent,
                    Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = Thickness.Parse("0 -8 0 0")
                };
                hyperlink.Click += NavigateToUrl;
                // Carries the link piece so NavigateToUrl can read its URL.
                hyperlink.DataContext = child;
                
                contentSuggestionTextBlock?.Inlines?.Add(hyperlink);
            }
            else
            {
                var run = new Avalonia.Controls.Documents.Run()
                {
                    Text = child.Content
                };
                
                contentSuggestionTextBlock?.Inlines?.Add(run);
            }
        }

        if (contentSuggestionTextBlock == null)
        {
            return contentBorder;
        }
        
        suggestionStackPanel.Children.Add(contentSuggestionTextBlock);

        var chipResolvedStackPanel = new StackPanel
        {
            Width = 240,
            Spacing = 12,
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Top
        };
        
        // Selection is taken from the model here, so the chips show their new state only after the
        // row is rebuilt.
        var chipResolvedButton = new ObvotoChipButton
        {
            Size = ObvotoButtonSizeEnum.M,
            IsSelected = suggestion.IsResolvedSelected,
            Content = Utils.LanguageUtils.GetLanguageResource("ChipsResolvedText")
        };
        chipResolvedButton.Click += ResolvedButton_OnClick;
        // Lets the chip handlers recover the SuggestionModel this row was built for.
        chipResolvedButton.DataContext = suggestion;

        var chipNoChangeButton = new ObvotoChipButton
        {
            Size = ObvotoButtonSizeEnum.M,
            IsSelected = suggestion.IsNoChangeSelected,
            Content = Utils.LanguageUtils.GetLanguageResource("ChipsNoChangeText")
        };
        chipNoChangeButton.Click += NoChangeButton_OnClick;
        chipNoChangeButton.DataContext = suggestion;

        chipResolvedStackPanel.Children.AddRange(
        [
            chipResolvedButton,
            chipNoChangeButton
        ]);
        
        suggestionStackPanel.Children.Add(chipResolvedStackPanel);

        // The toggle area exists only for text at least two lines wide; inside it exactly one of
        // show-more or show-less is visible, depending on IsShowMore.
        var showMorePanel = new Panel
        {
            IsVisible = suggestion.IsExpand
        };
        
        var showMoreStackPanel = new StackPanel
        {
            Height = 32,
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 4,
            IsVisible = !suggestion.IsShowMore
        };
        // Both toggles share ShowMore_Tapped, which flips IsShowMore.
        showMoreStackPanel.Tapped += ShowMore_Tapped;
        showMoreStackPanel.DataContext = suggestion;
        
        showMoreStackPanel.Children.AddRange(
        [
            new ObvotoIconButton
            {
                Background = Brush.Parse(_colorGrayButton),
                Icon = "avares://MiraDex.UI/Assets/Icons/IconChevronDown_M_Outlined.svg",
                VerticalAlignment = VerticalAlignment.Center
            },
            new ObvotoTextBlock
            {
                Variant = ObvotoTextBlockVariantEnum.Body,
                Size = ObvotoTextBlockSizeEnum.S,
                Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
                VerticalAlignment = VerticalAlignment.Center,
                Text = Utils.LanguageUtils.GetLanguageResource("ChipsShowMoreText")
            }
        ]);

        var showLessStackPanel = new StackPanel
        {
            Height = 32,
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 4,
            IsVisible = suggestion.IsShowMore
        };
        showLessStackPanel.Tapped += ShowMore_Tapped;
        showLessStackPanel.DataContext = suggestion;
        
        showLessStackPanel.Children.AddRange(
        [
            new ObvotoIconButton
            {
                Background = Brush.Parse(_colorGrayButton),
                Icon = "avares://MiraDex.UI/Assets/Icons/IconChevronUp_M_Outlined.svg",
                VerticalAlignment = VerticalAlignment.Center
            },
            new ObvotoTextBlock
            {
                Variant = ObvotoTextBlockVariantEnum.Body,
                Size = ObvotoTextBlockSizeEnum.S,
                Breakpoint = ObvotoTextBlockBreakpointEnum.XL,
                VerticalAlignment = VerticalAlignment.Center,
                Text = Utils.LanguageUtils.GetLanguageResource("ChipsShowLessText")
            }
        ]);
        
        showMorePanel.Children.AddRange(
        [
            showMoreStackPanel,
            showLessStackPanel
        ]);
        
        contentStackPanel.Children.AddRange(
        [
            suggestionStackPanel,
            showMorePanel
        ]);

        contentBorder.Child = contentStackPanel;

        return contentBorder;
    }
    
    /// <summary>
    /// Gathers the text of every suggestion marked Resolved into WorkedSuggestions, then chooses
    /// between submitting directly and asking about escalation.
    /// </summary>
    private async void ContinueButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null)
        {
            return;
        }
        
        _viewModel.WorkedSuggestions = _viewModel.Suggestions?.Where(x => x.IsResolvedSelected)
            .Select(x => x.Suggestion ?? string.Empty)
            .ToList() ?? [];

        // With at least one resolved suggestion, the submission is not an escalation.
        if (_viewModel.WorkedSuggestions.Count > 0)
        {
            _viewModel.IsEscalate = false;
            await Submit();

            return;
        }

        // With no resolved suggestion but an existing ticket, the submission is sent as an
        // escalation without asking.
        if (_viewModel.IsHaveATicket && _viewModel.WorkedSuggestions.Count == 0)
        {
            _viewModel.IsEscalate = true;
            await Submit();
            
            return;
        }
        
        // Otherwise the user is asked in a modal dialog, which needs a desktop lifetime and a
        // window named "Main" as owner; without either nothing happens.
        var lifetime = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

        if (lifetime == null)
        {
            return;
        }
        
        var mainWindow = lifetime.Windows.FirstOrDefault(x => x.Name != null && x.Name.Equals("Main"));
        
        if (mainWindow == null)
        {
            return;
        }
        
        var escalateQuestionViewModel = Ioc.Default.GetRequiredService<EscalateQuestionViewModel>();
        var escalateQuestionWindow = new EscalateQuestionWindow
        {
            DataContext = escalateQuestionViewModel
        };
        // The dialog's answer is read from Constants.Confirm when the window closes.
        escalateQuestionWindow.Closing += EscalateQuestionWindow_OnClosing;
        await escalateQuestionWindow.ShowDialog(mainWindow);
    }

    /// <summary>
    /// A missing answer only closes the window, "no" navigates with false, and "yes" submits as an
    /// escalation.
    /// </summary>
    private async void EscalateQuestionWindow_OnClosing(object? sender, WindowClosingEventArgs e)
    {
        try
        {
            if (Constants.Confirm == null)
            {
                return;
            }
            
            if (Constants.Confirm.IsYesAction == false)
            {
                _viewModel.NavigateCommand.Execute(false);

                return;
            }

            _viewModel.IsEscalate = true;

            await Submit();
        }
        finally
        {
            // Unsubscribes before closing so the Close call it dispatches does not run this
            // handler again.
            if (sender is Window window)
            {
                window.Closing -= EscalateQuestionWindow_OnClosing;
                
                Avalonia.Threading.Dispatcher.UIThread.Invoke(window.Close);
            }
        }
    }

    /// <summary>
    /// Submit checks IsSending after the command returns, so clearing it here makes Submit stop
    /// without navigating or showing the error state.
    /// </summary>
    private void CancelButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null)
        {
            return;
        }
        
        _viewModel.IsSending = false;

        PART_SendingSeparator.Background = Brushes.Gray;
        PART_SendingText.Color = ObvotoTextBlockColorEnum.Placeholder;
    }

    /// <summary>
    /// Retries with whatever IsEscalate and WorkedSuggestions the previous attempt left on the view
    /// model.
    /// </summary>
    private async void TryAgainButton_OnClick(object? sender, RoutedEventArgs e)
    {
        await Submit();
    }

    /// <summary>
    /// Switches to the sending state, runs SubmitCommand, then navigates with true on success or
    /// shows the error state with a try-again button.
    /// </summary>
    private async Task Submit()
    {
        if (_viewModel == null)
        {
            return;
        }
        
        _viewModel.IsSending = true;
        PART_Progress.IsVisible = true;
        PART_CancelButton.IsVisible = true;
        PART_TryAgainButton.IsVisible = false;

        PART_SendingSeparator.Background = Brushes.White;
        PART_SendingText.Color = ObvotoTextBlockColorEnum.Secondary;
        
        _viewModel.MainTitle = Utils.LanguageUtils.GetLanguageResource("AnalysisResultSendSuggestionMainTitleText");
        _viewModel.SubTitle = Utils.LanguageUtils.GetLanguageResource("AnalysisResultSendSuggestionSuggestionSubTitleText");

        await _viewModel.SubmitCommand.ExecuteAsync(null);

        // Cancel was pressed while the command ran, so its outcome is ignored.
        if (_viewModel.IsSending == false)
        {
            return;
        }
        
        if (_viewModel.IsResponseSuccess)
        {
            _viewModel.NavigateCommand.Execute(true);
        }
        else
        {
            PART_SendingText.Color = ObvotoTextBlockColorEnum.Negative;
            PART_Progress.IsVisible = false;
            PART_CancelButton.IsVisible = false;
            PART_TryAgainButton.IsVisible = true;
            
            _viewModel.MainTitle = Utils.LanguageUtils.GetLanguageResource("AnalysisResultMainTitleErrorText");
            _viewModel.SubTitle = Utils.LanguageUtils.GetLanguageResource("AnalysisResultSubTitleErrorText");
        }
    }
    
    /// <summary>
    /// Selects Resolved and clears No change on the same model, so at most one of the two is
    /// selected.
    /// </summary>
    private void ResolvedButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null || _colorGrayButton == null || _colorGrayText == null || _colorWhiteFull == null)
        {
            return;
        }

        if (sender is not ObvotoChipButton chipButton || chipButton.DataContext is not SuggestionModel model)
        {
            return;
        }

        // A click on the already selected chip does nothing and skips the rebuild.
        if (model.IsResolvedSelected)
        {
            return;
        }

        model.IsResolvedSelected = true;

        model.IsNoChangeSelected = false;

        try
        {
            // Index is the suggestion's row position, set when the rows were built; a null Index
            // (-1) throws and is only traced.
            PART_SuggestionStackPanel.Children[model.Index ?? -1] = AddChildStackPanel(model);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message);
        }
    }
    
    /// <summary>
    /// Mirrors ResolvedButton_OnClick for the No change chip.
    /// </summary>
    private void NoChangeButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null || _colorGrayButton == null || _colorGrayText == null || _colorWhiteFull == null)
        {
            return;
        }

        if (sender is not ObvotoChipButton chipButton || chipButton.DataContext is not SuggestionModel model)
        {
            return;
        }

        if (model.IsNoChangeSelected)
        {
            return;
        }

        model.IsNoChangeSelected = true;

        model.IsResolvedSelected = false;

        try
        {
            // A null Index becomes -1, which throws and is only traced, leaving the row unchanged.
            PART_SuggestionStackPanel.Children[model.Index ?? -1] = AddChildStackPanel(model);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Toggles between the full text and the clipped two-line view and rebuilds the row to apply
    /// it.
    /// </summary>
    private void ShowMore_Tapped(object? sender, TappedEventArgs e)
    {
        if (_viewModel == null)
        {
            return;
        }

        if (sender is not StackPanel stackPanel || stackPanel.DataContext is not SuggestionModel model)
        {
            return;
        }

        model.IsShowMore = !model.IsShowMore;
        // NaN lets the text block size to its content; collapsing returns to 48, because only rows
        // that needed expanding show this toggle.
        model.Height = model.IsShowMore ? double.NaN : _heightWithExpand;
        
        try
        {
            PART_SuggestionStackPanel.Children[model.Index ?? -1] = AddChildStackPanel(model);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Measures the text's width as one line in the Inter typeface at size 16.
    /// </summary>
    private double GetWidthText(string text)
    {
        return new FormattedText(text,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface("avares://Avalonia.Fonts.Inter/Assets#Inter"),
            16,
            Brushes.White)
        .Width;
    }

    /// <summary>
    /// Opens the link's URL with the shell, so the system's default handler opens it; the regex
    /// only lets http and https URLs become links.
    /// </summary>
    private void NavigateToUrl(object? sender, RoutedEventArgs e)
    {
        if (_viewModel == null)
        {
            return;
        }
        
        if (sender is not ObvotoHyperlinkButton hyperlink || hyperlink.DataContext is not ContentSuggestion suggestion)
        {
            return;
        }

        Process.Start(new ProcessStartInfo
        {
            UseShellExecute = true,
            FileName = suggestion.Link
        });
    }
}
