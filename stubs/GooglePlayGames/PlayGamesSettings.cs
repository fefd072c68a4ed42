// Stand-in for the Google Play Games plugin (not the real thing): settings of the fake service.
using System;
using System.IO;

namespace GooglePlayGames
{
    /// <summary>
    /// Settings of the stand-in; defaults come from environment variables, tests may set them.
    /// </summary>
    public static class PlayGamesSettings
    {
        private static string displayName = Env("PLAYGAMES_NAME", null);

        /// <summary>
        /// Folder of the service state (PLAYGAMES_STORE).
        /// </summary>
        public static string Store { get; set; } = Env("PLAYGAMES_STORE", Path.Combine(Path.GetTempPath(), "playgames-store"));

        /// <summary>
        /// Account signed in by InitializeInstance (PLAYGAMES_PLAYER).
        /// </summary>
        public static string PlayerId { get; set; } = Env("PLAYGAMES_PLAYER", "player1");

        /// <summary>
        /// Its display name (PLAYGAMES_NAME); PlayerId while unset.
        /// </summary>
        public static string DisplayName
        {
            get { return displayName ?? PlayerId; }
            set { displayName = value; }
        }

        /// <summary>
        /// Sign-in fails while true (PLAYGAMES_SIGNIN_FAIL=1).
        /// </summary>
        public static bool SignInFails { get; set; } = Environment.GetEnvironmentVariable("PLAYGAMES_SIGNIN_FAIL") == "1";

        /// <summary>
        /// Invitation or match id the game was opened from (PLAYGAMES_LAUNCH); cleared at sign-in.
        /// </summary>
        public static string Launch { get; set; } = Env("PLAYGAMES_LAUNCH", null);

        private static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
