/*
 * Offers a device reachability check and passes Photon connection failures to analytics.
 */
using UnityEngine;
using BitStrap;


public class ConnectionObserver : PunSingleton<ConnectionObserver>
{
    #region Data

    #endregion

    #region Variables

    #endregion

    #region Public methods

    public bool HasInternet()
    {
        // Reflects only the device's network type, not whether any server can be reached.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
    #endregion

    #region Private methods



    public override void OnConnectionFail(DisconnectCause cause)
    {
        AnalyticsController.OnConnectionFailed(cause);
    }

    #endregion

}
