using System.Text.RegularExpressions;

namespace MiraDex.UseCases.Windows.UseCases.SummaryLogs;

/// <summary>
/// Represents a single parsed log line. The message may span multiple continuation lines
/// which are stored in <see cref="Extra"/>.
/// </summary>
internal sealed class LogRecord
{
	public string Timestamp { get; init; } = string.Empty;

	public string Thread { get; init; } = string.Empty;

	public string? Level { get; init; }

	public string Message { get; init; } = string.Empty;

	/// <summary>
	/// Continuation lines that follow this record (StackTrace, nested exceptions, etc.).
	/// </summary>
	public List<string> Extra { get; } = [];

	/// <summary>
	/// Returns Message followed by all Extra lines joined with a space,
	/// used for exception-type extraction and link detection.
	/// </summary>
	public string FullText => Extra.Count > 0 ? Message + " " + string.Join(" ", Extra) : Message;
}

/// <summary>
/// Base class for Obvoto log-file parsers.
/// Handles the common timestamp/level/continuation-line format,
/// timestamp formatting, message normalisation, and exception extraction.
/// </summary>
internal abstract class LogParserBase
{
	// -----------------------------------------------------------------------
	// Common log format: "2026-04-14T23:16:26.647+0300 13096 [INF] StartTime     14.04.2026 23:16:26.647"
	// Data rows inside an ALL/SUMMARY block have NO level tag.
	// -----------------------------------------------------------------------
	private static readonly Regex TimestampRegex = new(
		@"^(\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}\.\d{3}[+-]\d{4})\s+(\d+)\s+(.*)$",
		RegexOptions.Compiled);

	private static readonly Regex LevelRegex = new(
		@"\[(INF|DBG|WRN|ERR)\]\s?(.*)$",
		RegexOptions.Compiled);

	protected List<LogRecord> Records { get; } = [];

	/// <summary>
	/// The raw concatenated text of all log lines.
	/// Set by <see cref="ParseLines"/>.
	/// </summary>
	protected string RawText { get; private set; } = string.Empty;

	// -----------------------------------------------------------------------
	// Abstract contract
	// -----------------------------------------------------------------------
	protected abstract string GenerateSummary();

	// -----------------------------------------------------------------------
	// Parsing engine
	// -----------------------------------------------------------------------

	protected void ParseLines(string[] lines)
	{
		Records.Clear();
		RawText = string.Join("\n", lines);

		// A line that does not start with a timestamp is a continuation of the previous record;
		// lines before the first timestamp have no record and are dropped.
		LogRecord? current = null;

		foreach (var raw in lines)
		{
			// Splitting on '\n' leaves a trailing '\r' on CRLF files, which would break the '$'
			// anchor in TimestampRegex.
			var line = raw.TrimEnd('\r', '\n');
			var tsMatch = TimestampRegex.Match(line);

			if (tsMatch.Success)
			{
				// Flush previous record
				if (current is not null)
					Records.Add(current);

				// Group 3 is everything after the thread id; without a level tag it becomes the
				// whole message, as for ALL/SUMMARY data rows.
				var rest = tsMatch.Groups[3].Value;
				var lvlMatch = LevelRegex.Match(rest);

				current = new LogRecord
				{
					Timestamp = tsMatch.Groups[1].Value,
					Thread = tsMatch.Groups[2].Value,
					Level = lvlMatch.Success ? lvlMatch.Groups[1].Value : null,
					Message = lvlMatch.Success ? lvlMatch.Groups[2].Value : rest
				};
				continue;
			}

			// Blank continuation lines are skipped so that Extra and FullText hold only meaningful
			// text.
			if (current is not null && !string.IsNullOrWhiteSpace(line))
			{
				current.Extra.Add(line.Trim());
			}
		}

		// The last record has no following timestamp line to flush it, so it is added here.
		if (current is not null)
			Records.Add(current);
	}

	// -----------------------------------------------------------------------
	// Queries
	// -----------------------------------------------------------------------

	protected (Match Match, LogRecord Record) FindMsg(string pattern, RegexOptions options = RegexOptions.None)
	{
		var regex = new Regex(pattern, options);
		foreach (var rec in Records)
		{
			var m = regex.Match(rec.Message);
			if (m.Success)
				return (m, rec);
		}
		// No match returns nulls in both fields despite the non-nullable types, so callers must
		// check Record for null.
		return (null!, null!);
	}

	protected List<(Match Match, LogRecord Record)> FindAllMsg(string pattern, RegexOptions options = RegexOptions.None)
	{
		var regex = new Regex(pattern, options);
		var results = new List<(Match, LogRecord)>();
		foreach (var rec in Records)
		{
			var m = regex.Match(rec.Message);
			if (m.Success)
				results.Add((m, rec));
		}
		return results;
	}

	/// <summary>
	/// Returns the trimmed right-hand-side of a fixed-width header line such as:
	/// "Version        4.3.2 142"  →  "4.3.2 142"
	/// Matches fieldName followed by one or more spaces, then captures the rest of the line.
	/// </summary>
	protected string? HeaderField(string fieldName)
	{
		// Searches the whole raw text, not single records, so the first occurrence anywhere in the
		// file wins.
		var m = Regex.Match(RawText, Regex.Escape(fieldName) + @"\s+(.+)");
		return m.Success ? m.Groups[1].Value.Trim() : null;
	}

	/// <summary>
	/// Returns the trimmed right-hand-side of a two-or-more-space aligned label:
	/// "Operating System   Microsoft Windows 11 Pro  10.0.26100"
	/// </summary>
	protected string? SystemField(string label)
	{
		// Requiring two or more spaces keeps a label from matching where it appears inside
		// ordinary prose with a single space.
		var m = Regex.Match(RawText, Regex.Escape(label) + @"\s{2,}(.+)");
		return m.Success ? m.Groups[1].Value.Trim() : null;
	}

	// -----------------------------------------------------------------------
	// Static formatting helpers
	// -----------------------------------------------------------------------

	/// <summary>Extracts HH:MM:SS from a full timestamp string.</summary>
	protected static string HhMmSs(string timestamp) => timestamp.Split('T')[1][..8];

	/// <summary>Parses the timestamp, ignoring its UTC offset, to a DateTime.</summary>
	protected static DateTime ParseTimestamp(string timestamp)
		=> DateTime.ParseExact(timestamp[..23], "yyyy-MM-dd'T'HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

	/// <summary>
	/// Replaces variable parts of log messages with placeholders so that
	/// repeated events with differing GUID/PID/count values are grouped together.
	/// </summary>
	protected static string NormalizeForGroup(string msg)
	{
		msg = Regex.Replace(msg, @"samplesStored=\d+", "samplesStored=<N>");
		msg = Regex.Replace(msg, @"numFramesFromCircBuf=\d+", "numFramesFromCircBuf=<N>");
		msg = Regex.Replace(msg, @"for process \d+", "for process <PID>");
		msg = Regex.Replace(msg, @"to device \{[^}]*\}\.\{[0-9a-fA-F-]+\}", "to device <DEVICE_ID>");
		// Whitespace is collapsed last so that the substitutions above cannot leave double spaces
		// that split one group into two.
		msg = Regex.Replace(msg, @"\s+", " ").Trim();
		return msg;
	}

	/// <summary>
	/// Derives a human-readable installation type from the executable path.
	/// </summary>
	protected string DetectInstallType(string? exePath)
	{
		if (exePath is null)
			return "Unknown (path does not indicate MSIX)";
		if (exePath.Contains("WindowsApps"))
			return "MSIX (WindowsApps)";
		return "Unknown (path does not indicate MSIX)";
	}

	// -----------------------------------------------------------------------
	// Exception / token extraction
	// -----------------------------------------------------------------------
	protected static string? ExtractExceptionType(LogRecord rec)
	{
		foreach (var extra in rec.Extra)
		{
			// Only the first continuation line shaped like "Some.Namespace.XyzException: text" is
			// used; later nested exceptions are ignored.
			var m = Regex.Match(extra, @"^([\w.]+Exception): (.+)$");
			if (m.Success)
				return $"{m.Groups[1].Value}: {m.Groups[2].Value}";
		}

		return null;
	}

	/// <summary>
	/// Returns the substring of <paramref name="s"/> starting at <paramref name="startIdx"/>
	/// (which must point to the opening '{') through the matching closing '}'.
	/// </summary>
	protected static string ExtractBalancedBraces(string s, int startIdx)
	{
		// Depth counting lets nested braces pass; from "{a{b}c}x" at index 0 the result is
		// "{a{b}c}".
		var depth = 0;
		for (var i = startIdx; i < s.Length; i++)
		{
			if (s[i] == '{') depth++;
			else if (s[i] == '}') { depth--; if (depth == 0) return s[startIdx..(i + 1)]; }
		}
		// Without a matching close brace, the rest of the string from startIdx is returned.
		return s[startIdx..];
	}

	// -----------------------------------------------------------------------
	// Grouping helper — produces a WarningsOrErrors dictionary
	// -----------------------------------------------------------------------

	protected record WarningErrorGroup
	{
		public string Example { get; init; } = string.Empty;
		public string? Exception { get; init; }
		public int Count { get; set; }
		public string FirstTimestamp { get; init; } = string.Empty;
		public string LastTimestamp { get; set; } = string.Empty;
	}

	/// <summary>
	/// Groups records of a given level into an ordered dictionary keyed by normalised message.
	/// Returns the dictionary plus the ordered key list.
	/// </summary>
	protected (Dictionary<string, WarningErrorGroup> Groups, List<string> Keys, int Total) GroupByLevel(
		string level,
		Func<LogRecord, string>? keySelector = null)
	{
		keySelector ??= r => NormalizeForGroup(r.Message);

		var groups = new Dictionary<string, WarningErrorGroup>();
		// A separate key list keeps groups in first-seen order, which Dictionary does not
		// guarantee.
		var keys = new List<string>();

		foreach (var rec in Records.Where(r => r.Level == level))
		{
			var key = keySelector(rec);
			// Example, Exception and FirstTimestamp come from the first record of each group;
			// Count starts at 0 and is raised below for every record, including the first.
			if (!groups.ContainsKey(key))
			{
				groups[key] = new WarningErrorGroup
				{
					Example = rec.Message.Trim(),
					Exception = ExtractExceptionType(rec),
					Count = 0,
					FirstTimestamp = rec.Timestamp,
					LastTimestamp = rec.Timestamp
				};
				keys.Add(key);
			}
			groups[key].Count++;
			// Records are kept in file order, so the last assignment gives the latest timestamp of
			// the group.
			groups[key].LastTimestamp = rec.Timestamp;
		}

		// Total equals the number of records at this level, since every such record lands in
		// exactly one group.
		var total = groups.Values.Sum(g => g.Count);
		return (groups, keys, total);
	}
}
