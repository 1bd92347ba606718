using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// One place the tutor can stand (positionSet): the slot for the tutor's picture and, for each
	/// TutorDialogPredefinedPos, the slot where the dialog cloud goes (dialogSlots is indexed by
	/// that enum).
	/// </summary>
	public class TutorUIPlaceHolder : MonoBehaviour
	{
		public TutorPositionSet positionSet;
		public RectTransform tutorDisplaySlot;
		public RectTransform[] dialogSlots;

		/// <summary>
		/// Puts the dialog into the slot of dialogPos, moved by dialogPosOffset.
		/// </summary>
		public void SetDialog(RectTransform dialog, TutorDialogPredefinedPos dialogPos, Vector2 dialogPosOffset)
		{
			int slotIndex = (int)dialogPos;
			if (dialogSlots == null || slotIndex >= dialogSlots.Length || dialogSlots[slotIndex] == null)
			{
				Debug.LogError("TutorUIPlaceHolder " + positionSet + ": no dialog slot for " + dialogPos);
				return;
			}

			dialog.SetParent(dialogSlots[slotIndex], false);
			dialog.anchoredPosition = dialogPosOffset;
		}
	}
}
