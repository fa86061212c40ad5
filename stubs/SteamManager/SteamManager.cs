// Stand-in for the Steamworks.NET SteamManager component (global namespace): a plain MonoBehaviour,
// as the game only adds it to an object (LoadingInitializer). No Steam client, nothing to check.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
}
