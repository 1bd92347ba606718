/*
 * Keeps the required AudioListener on this persistent object placed at the active camera position
 * each frame, so 3D sound follows the view across scenes.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class AudioListenerManager : PersistentSingleton<AudioListenerManager>
{
    public AudioListener AudioListener { get; private set; }

    public Transform Trans { get; private set; }

    public Vector3 Position { get { return Trans.position; } }

    protected override void Awake()
    {
        base.Awake();
        AudioListener = GetComponent<AudioListener>();
        Trans = transform;
    }

    private void Update()
    {
        // CameraController takes precedence. Camera.main is only a fallback, and with neither
        // present the listener stays where it last was.
        if(CameraController.instance != null)
        {
            Trans.position = CameraController.instance.Position;
        }
        else
        {
            Camera mainCam = Camera.main;
            if(mainCam != null)
            {
                Trans.position = mainCam.transform.position;
            }
        }
    }
}
