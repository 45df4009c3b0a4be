/// <summary>
/// Outcomes a dialog can report, including rate, remind and decline choices.
/// </summary>
public enum AndroidDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED

}
