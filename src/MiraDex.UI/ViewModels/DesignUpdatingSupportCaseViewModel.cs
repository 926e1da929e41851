/*
 * Builds a parameterless view model with null dependencies and fills its titles from language
 * resources, formatting the subtitle with a fixed number.
 */
using MiraDex.UI.Utils;

namespace MiraDex.UI.ViewModels
{
	public class DesignUpdatingSupportCaseViewModel : UpdatingSupportCaseViewModel
	{
		public DesignUpdatingSupportCaseViewModel() : base(null!, null!)
		{
			MainTitle = LanguageUtils.GetLanguageResource("UpdatingSupportCaseMainTitleReportText");
			SubTitle = string.Format(LanguageUtils.GetLanguageResource("UpdatingSupportCaseSubTitleReportText"), "13579");
		}
	}
}
