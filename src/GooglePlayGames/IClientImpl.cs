/*
 * Declares platform hooks: building a platform configuration from client settings, creating a
 * token client, loading player stats through a native client pointer with a callback, and setting
 * popup gravity.
 */
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    #pragma warning disable 618

    internal delegate void ReportProgress(string id, double progress,
        System.Action<bool> callback);
    
    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
