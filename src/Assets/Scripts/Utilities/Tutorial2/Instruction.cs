/*
 * Declares Instruction, an internal class with no members.
 */
using System;
using Core.Enums;
using UIPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Utilities.Tutorial2
{
    internal class Instruction
    {
    }
}
