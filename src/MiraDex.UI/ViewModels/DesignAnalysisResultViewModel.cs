/*
 * Supplies the designer with a result screen preloaded with three sample suggestions, passing null
 * for all four services to the base constructor.
 */
using MiraDex.UI.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiraDex.UI.ViewModels;

public class DesignAnalysisResultViewModel : AnalysisResultViewModel
{
    public DesignAnalysisResultViewModel() : base(null!, null!, null!, null!)
    {
        List<SuggestionModel>? s = [];
        // SetCount grows the list to three default entries so the span below writes straight into
        // its backing storage; the index then fills slots 0 to 2 in order.
        CollectionsMarshal.SetCount(s, 3);
        Span<SuggestionModel> span = CollectionsMarshal.AsSpan(s);

        int i = 0;
        // Heights differ per entry: the two longer texts get 48 and the shorter one 24.
        span[i] = new SuggestionModel
        {
            Suggestion = "Try this at first: Restart your computer and see whether the issue persists. Try this at first: Restart your computer and see whether the issue persists.",
            Height = 48
        };
        i++;

        span[i] = new SuggestionModel
        {
            Suggestion = "Process not running:   <StreamDeck>    needs the process   <bonjour>   to be running, but it isn't.",
            Height = 24
        };
        i++;

        span[i] = new SuggestionModel
        {
            Suggestion = "Wavelink: The connected Wave microphone is not using an Obvoto driver. Make sure your Wave Microphone is using the Obvoto driver provided by WaveLink. Wavelink: The connected Wave microphone is not using an Obvoto driver. Make sure your Wave Microphone is using the Obvoto driver provided by WaveLink.",
            Height = 48
        };
        i++;

        Suggestions = s;
    }
}
