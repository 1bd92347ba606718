/*
 * A two-state button that swaps its image sprite, its sprite-swap set and, optionally, its label
 * text. It switches between first-state values captured at Awake and second-state values set in
 * the inspector. Awake records the first state in play mode only, from the target graphic, the
 * current spriteState and the label. Setting CurrentValue stores the flag and applies the matching
 * state at once; nothing in this class flips it on click.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace UIPro
{
    [RequireComponent(typeof(InteractableElement))]
    [AddComponentMenu("UIPro/ProToggle")]
    public class ProToggle : ProButton
    {
        public Sprite secondStateNormal;
        public Sprite secondStateSelected;
        public Sprite secondStatePressed;
        public Sprite secondStateDisabled;

        public TextMeshProUGUI textPro;
        /// <summary>
        /// Label shown while CurrentValue is true; ignored when textPro is unset.
        /// </summary>
        public string secondStateText;

        private ProImage proImage;
        private Sprite firstStateNormal;
        private Sprite firstStateSelected;
        private Sprite firstStatePressed;
        private Sprite firstStateDisabled;
        private string firstStateText;

        /// <summary>
        /// Stored even when the visuals cannot be applied yet, but never re-applied later, so a
        /// value set before Awake shows no change until it is set again.
        /// </summary>
        private bool currentValue;

        public bool CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                UpdateToggleState();
            }
        }

        /// <summary>
        /// These setters let callers replace the sprites restored when the toggle returns to false;
        /// the change shows on the next CurrentValue assignment.
        /// </summary>
        public Sprite FirstStateNormal
        {
            get { return firstStateNormal; }
            set { firstStateNormal = value; }
        }

        public Sprite FirstStateSelected
        {
            get { return firstStateSelected; }
            set { firstStateSelected = value; }
        }

        public Sprite FirstStatePressed
        {
            get { return firstStatePressed; }
            set { firstStatePressed = value; }
        }

        public Sprite FirstStateDisabled
        {
            get { return firstStateDisabled; }
            set { firstStateDisabled = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (!Application.isPlaying)
            {
                return;
            }
            // Requires the target graphic to be a ProImage. The first-state sprites are copied
            // from it and from spriteState here, so the setup present at Awake defines the false
            // state.
            proImage = (ProImage)targetGraphic;
            firstStateNormal = proImage.sprite;
            firstStateSelected = spriteState.highlightedSprite;
            firstStatePressed = spriteState.pressedSprite;
            firstStateDisabled = spriteState.disabledSprite;
            if (textPro)
            {
                firstStateText = textPro.text;
            }
        }

        private void UpdateToggleState()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            if (proImage == null)
            {
                return;
            }
            if (CurrentValue)
            {
                proImage.sprite = secondStateNormal;

                // A whole new SpriteState is assigned, so any field not listed here resets to its
                // default.
                spriteState = new SpriteState
                {
                    highlightedSprite = secondStateSelected,
                    pressedSprite = secondStatePressed,
                    disabledSprite = secondStateDisabled
                };
                if (textPro)
                {
                    textPro.text = secondStateText;
                }
            }
            else
            {
                proImage.sprite = firstStateNormal;

                spriteState = new SpriteState
                {
                    highlightedSprite = firstStateSelected,
                    pressedSprite = firstStatePressed,
                    disabledSprite = firstStateDisabled
                };
                if (textPro)
                {
                    textPro.text = firstStateText;
                }                    
            }
        }
    }
}
