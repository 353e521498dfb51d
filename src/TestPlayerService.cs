/*
 * Starts PlayerService initialisation when this object starts.
 */
using UnityEngine;

public class TestPlayerService : MonoBehaviour
{
    void Start()
    {
        PlayerService.Instance.Init();
    }
}
