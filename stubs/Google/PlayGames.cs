// Stand-in for the Google Play Games plugin, written from its callers: there is no sign-in here.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored here, unlike the plugin, which applies it to the
            // platform.
            instance = new PlayGamesPlatform();
        }

        // Makes Social.localUser a PlayGamesLocalUser.
        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
            Social.Active = instance;
            return instance;
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated
        {
            // Always false here, so callers always take the signed-out path; the plugin reports
            // true after a successful sign-in.
            get { return false; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public string userName
        {
            get { return ""; }
        }

        // Answers at once: not signed in.
        public void Authenticate(Action<bool, string> callback)
        {
            if (PlayGamesPlatform.DebugLogEnabled)
            {
                Debug.Log("Play Games: sign-in is not available here");
            }
            if (callback != null)
            {
                callback(false, "Sign-in is not available");
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    // Only named as a type by the project.
    public enum CommonStatusCodes
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
