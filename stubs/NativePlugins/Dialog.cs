// Stand-in for the native dialog (a device feature, not rebuilt): it logs its title and buttons and
// waits for the answer, from the host (the player's yes / no) or a test.
using System;
using UnityEngine;

public class NativeDialog
{
	/// <summary>The dialog waiting for an answer, if any.</summary>
	public static NativeDialog Open { get; private set; }

	/// <summary>The answer's code as the plug-in numbers it (AndroidDialogResult): 0 yes, 1 no.</summary>
	public event Action<int> ActionComplete;

	public static NativeDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("Dialog: " + title + (message != null ? ": " + message : string.Empty) + " [" + yes + "] [" + no + "]");
		Open = new NativeDialog();
		return Open;
	}

	public void Answer(bool yes)
	{
		if (Open == this) Open = null;
		if (ActionComplete != null) ActionComplete(yes ? 0 : 1);
	}
}
