/// <summary>
/// A button of a UserDialog: its label and what a tap on it does.
/// </summary>
public class DialogAction {
	public string Label { get; private set; }
	public System.Action Action { get; private set; }

	public DialogAction(string label, System.Action action) {
		Label = label;
		Action = action;
	}
}
