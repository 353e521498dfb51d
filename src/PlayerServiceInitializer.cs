/*
 * Waits each frame until remote config has loaded, then starts the player service, then the
 * connection-state UI and push notification services.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerServiceInitializer : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return new WaitUntil(() => RemoteConfigService.Instance.Loaded);
		
        PlayerService.Instance.Init();

        Singleton<ConnectionStateUIService>.Instance.Init();
        PushNotificationService.Instance.Init();
    }
}
