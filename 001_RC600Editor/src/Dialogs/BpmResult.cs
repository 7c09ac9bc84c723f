namespace RC600_Editor.Dialogs;

/// <summary>
/// What a picker dialog hands back: cancelled, or the value the user accepted.
/// </summary>
public class BpmResult
{
	public bool IsCancelled { get; set; }

	public string Value { get; set; }
}
