using System;

/// <summary>
/// A native yes/no dialog. The answer comes back as the plug-in's AndroidDialogResult: YES gives
/// Result.Yes, any other answer Result.No.
/// </summary>
public class Dialog
{
	public enum Result { Yes, No }

	public static void ShowDialog(string title, string message, string yesText, string noText, Action<Result> onClose)
	{
		NativeDialog dialog = NativeDialog.Create(title, message, yesText, noText);
		dialog.ActionComplete += (int answer) =>
		{
			onClose((AndroidDialogResult)answer == AndroidDialogResult.YES ? Result.Yes : Result.No);
		};
	}
}
