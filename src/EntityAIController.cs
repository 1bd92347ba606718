/*
 * Base Unity component for entity AI: Initialize stores the controller and its entity, and
 * subclasses override Initialize, Update and OnDestroy.
 */
using Core.InGameModels;
using UnityEngine;

public class EntityAIController : MonoBehaviour
{

    public Core.InGameControllers.EntityController Controller { get; protected set; }

    public Entity Entity { get; private set; }

    public virtual void Initialize( Core.InGameControllers.EntityController controller )
    {
        Controller = controller;
        this.Entity = controller.Entity;
    }

    public virtual void Update()
    {

    }

    protected virtual void OnDestroy()
    {
    }
}
