/*
 * Reports DISCONNECTED when Unity reports no internet reachability, and CONNECTED otherwise.
 */
using UnityEngine;

public class IRVManager : MonoSingleton<IRVManager>
{
    public NetStatus CurrentNetStatus
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? NetStatus.DISCONNECTED : NetStatus.CONNECTED;
        }
    }
}
