/*
 * Serves as a persistent singleton that routes tutorial highlighting requests to up to three scene
 * controllers: a GUI decorator, a world decorator and a 3D tutor. Scene components register those
 * controllers through the setters, for example TutorialTutor3DController.Start calls
 * SetTutor3DController. Each forwarding method checks its controller before calling it. Calls that
 * turn something on log an error when the controller is missing, while hide and off calls silently
 * do nothing. The spotlight methods combine a world focus with a GUI spotlight, and IsReady
 * reports when the GUI and world sides are both available.
 */
using System.Collections;
using UnityEngine;
using Core.InGameModels;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// 	Decorates existing UI by adding some element or elements that will help with tutorial
    /// 	Used on same instances in scene as existing UI that we want to decorate
    /// 	still can not find clean and pretty way to do it
    /// </summary>
    public class TutorialDecorator : PersistentSingleton<TutorialDecorator>
    {
        #region Fields

        /// <summary>
        /// Set only through SetUIDecoratorController. The GUI-side methods below read it, and
        /// IsReady and FTUERewardPopup test it for null.
        /// </summary>
        UIDecoratorController guiDecorator;
        /// <summary>
        /// Set through SetWorldDecoratorController and used by the world focus methods and by both
        /// spotlight overloads.
        /// </summary>
        WorldDecoratorController worldDecorator;
        /// <summary>
        /// Registered by TutorialTutor3DController.Start. It is not part of the IsReady check.
        /// </summary>
        TutorialTutor3DController tutor3D;

        #endregion

        #region Properties

        /// <summary>
        /// True only when the singleton exists and both the GUI and world decorators are set. A
        /// missing tutor controller does not make this false.
        /// </summary>
        public static bool IsReady
        {
            get { return instance != null && instance.guiDecorator != null && instance.worldDecorator != null; }
        }

        public TutorialTutor3DController Tutor3D
        {
            get { return tutor3D; }
        }

        /// <summary>
        /// This getter is added to make cleaner code that was looking bad before.
        /// A lot of inheritance issues were resolved by this getter.
        /// </summary>
        public GUICommonFTUERewardPopup FTUERewardPopup
        {
            // Returns null instead of throwing while no GUI decorator is registered.
            get
            {
                if (this.guiDecorator != null)
                {
                    return this.guiDecorator.ftueRewardPopup;
                }

                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 	Grab proper components from decorated object
        /// </summary>
        public void SetUIDecoratorController(UIDecoratorController guiDecorator)
        {
            // Each setter overwrites any earlier registration. Passing null unregisters the
            // controller, so the matching calls log an error or do nothing.
            this.guiDecorator = guiDecorator;
        }

        public void SetWorldDecoratorController(WorldDecoratorController worldDecorator)
        {
            this.worldDecorator = worldDecorator;
        }

        public void SetTutor3DController(TutorialTutor3DController tutor3D)
        {
            this.tutor3D = tutor3D;
        }

        /// <summary>
        /// Wraps the GUI decorator's Blend, always passing true as its first argument and false as
        /// its last.
        /// </summary>
        public void Blend(BlendType blendType = BlendType.RaycastBlock, bool blendingState = false,
            bool raycastsState = false, bool? targetSpecificRaycast = null)
        {
            if (guiDecorator != null)
            {
                guiDecorator.Blend(true, blendType, blendingState, raycastsState, targetSpecificRaycast, false);
            }
            else if (blendingState || raycastsState || targetSpecificRaycast.HasValue && targetSpecificRaycast.Value)
            {
                // Without a GUI decorator, a call that only turns things off is ignored silently.
                // The error is logged only when blending, raycasts or the specific raycast would
                // be enabled, so Blend() with its defaults logs nothing.
                Debug.LogError(string.Format("Blend({0}, {1}, {2}, {3}) - guiDecorator is null!", blendType, blendingState, raycastsState, targetSpecificRaycast));
            }
        }

        /// <summary>
        /// Focus-on calls need their controller and report its absence, while the matching off
        /// calls below are silent no-ops.
        /// </summary>
        public void GUIFocusOn(RectTransform guiElement)
        {
            if (guiDecorator != null)
            {
                guiDecorator.FocusOn(guiElement);
            }
            else
            {
                Debug.LogError("GUIFocusOn - guiDecorator is null!");
            }
        }

        public void GUIFocusOff()
        {
            if (guiDecorator != null)
            {
                guiDecorator.FocusOff();
            }
        }

        public void WorldFocusOn(Entity entity)
        {
            if (worldDecorator != null)
            {
                worldDecorator.FocusOn(entity);
            }
            else
            {
                Debug.LogError("WorldFocusOn - worldDecorator is null!");
            }
        }

        /// <summary>
        /// Overload for plain transforms, with the same null handling as the Entity version.
        /// </summary>
        public void WorldFocusOn(Transform transform)
        {
            if (worldDecorator != null)
            {
                worldDecorator.FocusOn(transform);
            }
            else
            {
                Debug.LogError("WorldFocusOn - worldDecorator is null!");
            }
        }

        public void WorldFocusOff()
        {
            if (worldDecorator != null)
            {
                worldDecorator.FocusOff();
            }
        }

        /// <summary>
        /// Needs both decorators: the world controller focuses the entity and the GUI controller
        /// spotlights its transform. If either is missing, neither step runs and each missing one
        /// is reported separately.
        /// </summary>
        public void GUISpotlightWorldOn(Entity entity, Vector3 offset = default(Vector3), float scale = 1f, bool raycastBlock = false)
        {
            if (worldDecorator != null && guiDecorator != null)
            {
                worldDecorator.FocusOn(entity);
                // entity.Trans is read here, so entity must not be null.
                guiDecorator.SpotlightWorldOn(entity.Trans, offset, scale, raycastBlock);
            }
            else
            {
                if (worldDecorator == null)
                {
                    Debug.LogError("GUISpotlightWorldOn - worldDecorator is null!");
                }
                if (guiDecorator == null)
                {
                    Debug.LogError("GUISpotlightWorldOn - guiDecorator is null!");
                }
            }
        }

        public void GUISpotlightWorldOn(Transform objTransform, Vector3 offset = default(Vector3), float scale = 1f, bool raycastBlock = false)
        {
            if (worldDecorator != null && guiDecorator != null)
            {
                worldDecorator.FocusOn(objTransform);
                guiDecorator.SpotlightWorldOn(objTransform, offset, scale, raycastBlock);
            }
            else
            {
                if (worldDecorator == null)
                {
                    Debug.LogError("GUISpotlightWorldOn - worldDecorator is null!");
                }
                if (guiDecorator == null)
                {
                    Debug.LogError("GUISpotlightWorldOn - guiDecorator is null!");
                }
            }
        }

        /// <summary>
        /// World focus is cleared first even when the GUI decorator is missing. blendTotalDisable
        /// is passed only to the GUI side.
        /// </summary>
        public void GUISpotlightWorldOff(bool blendTotalDisable = false)
        {
            WorldFocusOff();

            if (guiDecorator != null)
            {
                guiDecorator.SpotlightWorldOff(blendTotalDisable);
            }
        }

        /// <summary>
        /// Reads through the Tutor3D property and reorders arguments, because Show takes the spike
        /// slot before the position offset.
        /// </summary>
        public void Tutor3DDialog(string text, TutorPositionSet position, Tutor3DAnimation animationState,
            TutorDialogPredefinedPos dialogPos, Vector2 dialogPosOffset,
            DialogSpikeSlot dialogSpikeSlot = DialogSpikeSlot.None,
            bool dialogArrowVisibility = true,
            System.Action callback = null)
        {
            if (Tutor3D != null)
            {
                Tutor3D.Show(text, position, animationState, dialogPos, dialogSpikeSlot, dialogPosOffset, dialogArrowVisibility, callback);
            }
            else
            {
                Debug.LogError("Tutor3DDialog - tutor3D is null!");
            }
        }

        /// <summary>
        /// Does nothing when no tutor controller is registered.
        /// </summary>
        public void HideTutor3DDialog()
        {
            if (Tutor3D != null)
            {
                Tutor3D.Hide();
            }
        }

        public void AttachGUIPointer(GUIPointer guiPointer)
        {
            if (guiDecorator != null)
            {
                guiDecorator.AttachGUIPointer(guiPointer);
            }
            else
            {
                Debug.LogError("AttachGUIPointer - guiDecorator is null!");
            }
        }

        public void ShowGuardianFeedArrow(Vector3 worldPosition)
        {
            if (guiDecorator != null)
            {
                guiDecorator.ShowGuardianFeedArrow(worldPosition);
            }
            else
            {
                Debug.LogError("ShowGuardianFeedArrow - guiDecorator is null!");
            }
        }

        public void HideGuardianFeedArrow()
        {
            if (guiDecorator != null)
            {
                guiDecorator.HideGuardianFeedArrow();
            }
        }

        /// <summary>
        /// Removes one pointer type per call. StopTutorial calls it once each for Finger, Arrow and
        /// Circle.
        /// </summary>
        public void DettachPointer(GUIPointerType guiPointerType)
        {
            if (guiDecorator != null)
            {
                guiDecorator.DettachPointer(guiPointerType);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Workaround created for cases when tutorial stage is trying to access Decorator, but is still not instantiated.
        /// It should be used primarily as security reserve, best way is to later get rid of this method
        /// by rewriting some things and remove waiting from tutorial where necessary.
        /// </summary>
        [System.Obsolete()]
        private IEnumerator Blend_Coroutine(BlendType blendType = BlendType.RaycastBlock, bool visibility = false,
            bool blockRaycast = false, bool? blockRaycastWithHigherPriority = null)
        {
            // The condition is tested before any wait, so if the decorator is already set, Blend
            // runs at once. Otherwise the loop waits one end of frame per pass and logs a warning
            // each pass.
            while (guiDecorator == null)
            {
                yield return new WaitForEndOfFrame(); //wait until UIDecoratorController is set
                Debug.LogWarning("Waiting for UIDecoratorController");
            }

            // Arguments map in order: visibility to blendingState and blockRaycast to
            // raycastsState.
            Blend(blendType, visibility, blockRaycast, blockRaycastWithHigherPriority);
        }

        #endregion
    }
}
