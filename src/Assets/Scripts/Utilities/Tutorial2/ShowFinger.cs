/*
 * Attaches a finger pointer to the tutorial decorator at position, pointing in fingerDirection
 * (Down by default), and finishes in the same step. HideFinger removes it by the Finger pointer
 * type.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class ShowFinger : Task
    {
        public Vector2 position;
        public FingerDirection fingerDirection;

        public ShowFinger(Vector2 position, FingerDirection fingerDirection = FingerDirection.Down)
        {
            this.position = position;
            this.fingerDirection = fingerDirection;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.Finger(position, fingerDirection));
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
