/*
 * Adds nothing to MoverAIController; its constructor is empty.
 */
using Core.Enums;
using Core.Factory;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;

public class DragonAIController : MoverAIController
{
    public DragonAIController()
    {
        
    }
}
