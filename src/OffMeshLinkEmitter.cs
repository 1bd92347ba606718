/*
 * Ties an OffMeshLink component to the controller singleton: the link is cached in Awake, and the
 * emitter registers on enable and unregisters on disable whenever a controller instance exists.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof (OffMeshLink))]
public class OffMeshLinkEmitter : MonoBehaviour
{
	public OffMeshLink Link { get; private set; }

	protected void Awake()
	{
		Link = GetComponent<OffMeshLink>();
    }

    protected void OnEnable()
	{
        if (OffMeshLinkController.instance)
        {
            OffMeshLinkController.instance.RegisterOffMeshLinkEmitter(this);
        }
    }
    protected void OnDisable()
	{
        if (OffMeshLinkController.instance)
        {
            OffMeshLinkController.instance.UnRegisterOffMeshLinkEmitter(this);
        }
    }
}
