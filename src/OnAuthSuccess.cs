/// <summary>
/// Declares one callback that receives a user name once authentication succeeds.
/// </summary>
public interface OnAuthSuccess {
	void OnAuthSuccess(string UserName);
}
