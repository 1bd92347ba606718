/*
 * Places a tutorial dialog's pointer spike on one of nine anchor RectTransforms by reparenting one
 * of two spike objects. The three bottom-edge slots use spikeForBot, the corner and left/right
 * slots use spike, and None hides both. After the switch, both spikes have their local transform
 * reset so the active one sits exactly on its anchor.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// Script that contains references for predefined positions (only for tutorial). 
    /// Spike can be on dialog edge or corner (spikes are base on the cloudSpike(cursor) prefab).
    /// </summary>
    public class TutorialDialogCloudSpikeController : MonoBehaviour
    {
        /// <summary>
        /// Spike used for the corner, left and right slots.
        /// </summary>
        public RectTransform spike;
        /// <summary>
        /// Separate spike used only for the three bottom-edge slots.
        /// </summary>
        public RectTransform spikeForBot;

        /// <summary>
        /// Each anchor matches one DialogSpikeSlot value, and the switch parents a spike to exactly
        /// one of them.
        /// </summary>
        public RectTransform topLeftCorner;
        public RectTransform left;
        public RectTransform botLeftCorner;

        /// <summary>
        /// Bottom-edge anchors, the only ones that take spikeForBot.
        /// </summary>
        public RectTransform botLeftSide;
        public RectTransform bot;
        public RectTransform botRightSide;

        public RectTransform botRightCorner;
        public RectTransform right;
        public RectTransform topRightCorner;

        /// <summary>
        /// Only the chosen spike is reparented. The other spike keeps its previous parent but is
        /// deactivated.
        /// </summary>
        public void SetSpike(DialogSpikeSlot dialogSpikeSlot)
        {
            switch (dialogSpikeSlot)
            {
                // Deactivates both spikes without reparenting either.
                case DialogSpikeSlot.None:
                    spike.gameObject.SetActive(false);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.TopLeftCorner:
                    spike.SetParent(topLeftCorner);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.Left:
                    spike.SetParent(left);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.BotLeftCorner:
                    spike.SetParent(botLeftCorner);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.BotLeftSide:
                    spikeForBot.SetParent(botLeftSide);
                    spike.gameObject.SetActive(false);
                    spikeForBot.gameObject.SetActive(true);
                    break;
                case DialogSpikeSlot.Bot:
                    spikeForBot.SetParent(bot);
                    spike.gameObject.SetActive(false);
                    spikeForBot.gameObject.SetActive(true);
                    break;
                case DialogSpikeSlot.BotRightSide:
                    spikeForBot.SetParent(botRightSide);
                    spike.gameObject.SetActive(false);
                    spikeForBot.gameObject.SetActive(true);
                    break;
                case DialogSpikeSlot.BotRightCorner:
                    spike.SetParent(botRightCorner);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.Right:
                    spike.SetParent(right);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                case DialogSpikeSlot.TopRightCorner:
                    spike.SetParent(topRightCorner);
                    spike.gameObject.SetActive(true);
                    spikeForBot.gameObject.SetActive(false);
                    break;
                // An unlisted value leaves parents and active states unchanged, though the
                // transform reset below still runs.
                default:
                    break;
            }

            // SetParent keeps the world pose by default, which changes the local values, so they
            // are reset to put the spike on its anchor with no rotation and unit scale.
            spike.localPosition = Vector3.zero;
            spike.localRotation = Quaternion.Euler(Vector3.zero);
            spike.localScale = new Vector3(1f, 1f, 1f);

            // Both spikes are reset on every call, including the hidden one.
            spikeForBot.localPosition = Vector3.zero;
            spikeForBot.localRotation = Quaternion.Euler(Vector3.zero);
            spikeForBot.localScale = new Vector3(1f, 1f, 1f);
        }
    }

}
