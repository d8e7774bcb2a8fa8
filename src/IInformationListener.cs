/// <summary>
/// Declares success, unsuccess and close callbacks for an information dialog.
/// </summary>
public interface IInformationListener {
	void OnSuccessButtonClicked ();
	void OnUnsuccessButtonClicked ();
	void OnClose();
}
