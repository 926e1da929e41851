// The UI's extension namespace, imported by ObvotoParallelProgress and ClosingApplicationWindow.
// The enum helpers they call (ToEnumMember) live in MiraDex.Core.Extensions; nothing else is kept here yet.
namespace MiraDex.UI.Extensions;
