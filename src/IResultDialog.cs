/// <summary>
/// Declares a left-button callback that takes an int mode, plus a close callback.
/// </summary>
public interface IResultDialog {
	void OnLeftButtonClicked (int mode);
	void OnClose();
}
