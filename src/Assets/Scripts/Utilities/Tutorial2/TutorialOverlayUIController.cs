using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    //component that controls ui around gui stuff   
    internal class TutorialOverlayUIController
    {
    }
}
