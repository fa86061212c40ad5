/*
 * Creates an unnamed GameObject that carries a SteamManager as soon as this component awakes.
 */
using UnityEngine;

public class LoadingInitializer : MonoBehaviour
{
    private void Awake()
    {
        InitSteam();
    }

    private void InitSteam()
    {
        GameObject go = new GameObject();
        go.AddComponent<SteamManager>();
    }
}
