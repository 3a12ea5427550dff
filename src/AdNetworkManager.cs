using UnityEngine;
using UnityEngine.Advertisements;

public class AdNetworkManager : MonoSingleton<AdNetworkManager>
{
    public string gameId = "ads-game";

    /// <summary>
    /// Starts the ads service now, once.
    /// </summary>
    public void ForceStart()
    {
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize(gameId);
        }
    }
}
