using System.Collections.Generic;
using UnityEngine;
using Core.InGameModels;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
    public class TutorialStage
    {
        #region Instance Constructors

        public TutorialStage(TutorialStageType stageType = TutorialStageType.Start, bool required = false)
        {
            // A new stage starts with no tasks; LoadFrom replaces all its settings.
            this.taskList = new List<Task>();
            this.IsSkipable = required;
            this.stageType = stageType;
        }

        #endregion

        #region	Public properties

        public bool IsSkipable { get; private set; }

        public List<Task> taskList { get; private set; }

        public TutorialStageType stageType { get; private set; }

        #endregion

        #region Public	properties

        public GameObject CurrentFocusedUIElement { get; internal set; }

        public Entity CurrentFocusedWorldUnit { get; internal set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// add task to TutorialStage
        /// </summary>
        /// <param name="task"></param>
        public void AddTask(Task task)
        {
            this.taskList.Add(task);
        }

        /// <summary>
        /// copy all properties and add tasks from factory
        /// </summary>
        /// <param name="stageRaw"></param>
        /// <returns>returns itself to make LoadFrom(...).Run(...)</returns>
        public TutorialStage LoadFrom(TutorialStageData stageRaw)
        {
            // Clears existing tasks so loading twice does not duplicate them.
            this.taskList.Clear();
            this.IsSkipable = stageRaw.isSkipable;
            this.stageType = stageRaw.stageType;

            int tasksCount = stageRaw.taskData.Count;
            for (int i = 0; i < tasksCount; i++)
            {
                // load task from runtime data
                this.taskList.Add(stageRaw.taskData[i].ToTask());
            }

            return this;
        }

        /// <summary>
        /// start running async task
        /// </summary>
        /// <param name="onStageDone"></param>
        /// <returns></returns>
        internal System.Collections.IEnumerator Run(System.Action onStageDone)
        {
            // A stopped tutorial ends here without calling onStageDone, so the caller treats it as
            // a failure.
            if (TutorialManager.instance.IsTutorialStopped)
            {
                yield break;
            }

            // The previous stage is recorded before this stage becomes current.
            TutorialManager.instance.PreviousTutorialStage = TutorialManager.instance.CurrentTutorialStage;
            TutorialManager.instance.CurrentTutorialStage = this;

            // coroutine to allow waiting for frames & IEnumerator run

            yield return RunTask(0, onStageDone);
        }

        #endregion

        #region Private Methods

        private System.Collections.IEnumerator RunTask(int current, System.Action onStageDone)
        {
            TutorialManager.Log(string.Format("Tutorial Stage = {0}, RunTask current = {1}", this.stageType, current));

            // With zero tasks the stage completes at once.
            if (current == taskList.Count) //If last task included then done!
            {
                onStageDone.Invoke(); // end of recurrsion
            }
            else
            {
                bool success = false;
                yield return taskList[current].Run(() =>
                {
                    success = true;
                }); //we are counting that on succed task will pass callback
                    // other curent task with his start & update control everything

                if (TutorialManager.instance.IsTutorialStopped)
                {
                    yield break;
                }

                if (success)
                {
                    // Runs tasks one after another by nesting; each task adds one coroutine level.
                    yield return RunTask(current + 1, onStageDone); //So succed next Task recurent
                }
                else
                {
                    TutorialManager.LogError("TutorialStage: Task nr." + current + "(" + this.taskList[current].GetType().Name + ") failed");
                }
            }
        }

        #endregion
    }
}
