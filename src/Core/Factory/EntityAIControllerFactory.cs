/*
 * Makes sure an entity's game object has an EntityAIController, adding one and logging an error if
 * it is missing. It then initialises the controller with the entity controller and returns it; an
 * existing component is reused, not replaced.
 */
using Core.InGameControllers;
using Core.InGameModels;
using Core.Settings;
using UnityEngine;

namespace Core.Factory
{
    public class EntityAIControllerFactory
    {
        public static EntityAIController Create(EntityController entityController)
        {
            var controller = entityController.gameObject.GetComponent<EntityAIController>();
            if (controller == null)
            {
                Debug.LogError("Missing AI Controller for " + entityController.name + " adding default...", entityController);
                controller = entityController.gameObject.AddComponent<EntityAIController>();
            }
            controller.Initialize(entityController);
            return controller;
        }
    }
}
