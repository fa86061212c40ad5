// Stand-in for Rewired's Unity UI input module (Rewired.Integration.UnityUI): a plain component
// holding the one setting the game writes, written from the game's caller (InputManager).
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public bool allowMouseInput { get; set; } = true;
    }
}
