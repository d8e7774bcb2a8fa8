/*
 * Declares internal Play Games contracts. IClientImpl builds a platform configuration from the
 * client config, creates a TokenClient with a reset flag, and fetches player stats through a
 * callback that receives a status code and the stats. TokenClient gathers token request settings
 * and getters, and uses NeedsToRun and FetchTokens with a callback for the fetch step.
 * ReportProgress is a delegate that takes an id, a progress value and a bool callback.
 */
using System;


namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(IntPtr apiClientPtr,
			Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);
	}

	internal delegate void ReportProgress(String id, double progress, Action<bool> callback);

	internal interface TokenClient
	{
		string GetEmail();

		string GetAuthCode();

		string GetIdToken();

		void Signout();

		void SetRequestAuthCode(bool flag, bool forceRefresh);

		void SetRequestEmail(bool flag);

		void SetRequestIdToken(bool flag);

		void SetWebClientId(string webClientId);

		void SetAccountName(string accountName);

		void AddOauthScopes(string[] scopes);

		void SetHidePopups(bool flag);

		bool NeedsToRun();

		void FetchTokens(Action callback);
	}
}
