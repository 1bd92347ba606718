/*
 * Describes a tutorial pointer: its shape (finger, arrow or circle) and how it is placed, either
 * at a fixed position, on a RectTransform, or following a Transform. Each static factory sets Type
 * and AttachType and fills only the fields that pairing uses, leaving the rest at their defaults.
 * Tutorial steps build a pointer this way and hand it to the code that shows it. Every property
 * carries JsonProperty, so Json.NET also writes and reads the ones with private setters.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Object = System.Object;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
	public class GUIPointer
	{
		/// <summary>
		/// Applied to both axes when a circle factory gets no scale, giving (1.5, 1.5).
		/// </summary>
		const float circleDefaultScale = 1.5f;

		public static GUIPointer Finger(Vector2 position, FingerDirection fingerDirection = FingerDirection.Down)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Finger,
				AttachType = GUIPointerAttachType.Simple,
				Position = position,
				FingerDirection = fingerDirection
			};
		}

		/// <summary>
		/// The Vector2 offset widens to the Vector3 Offset with z = 0, and a missing offset gives
		/// zero.
		/// </summary>
		public static GUIPointer FingerAtTarget(RectTransform target, FingerDirection fingerDirection = FingerDirection.Down, Vector2? offset = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Finger,
				AttachType = GUIPointerAttachType.AtTarget,
				Target = target,
				FingerDirection = fingerDirection,
				Offset = offset.HasValue ? offset.Value : Vector2.zero
			};
		}

		/// <summary>
		/// Position stays at its default here; only TargetToFollow and Offset place the pointer.
		/// </summary>
		public static GUIPointer FingerFollower(Transform targetToFollow, FingerDirection fingerDirection = FingerDirection.Down, Vector3? offset = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Finger,
				AttachType = GUIPointerAttachType.Follower,
				TargetToFollow = targetToFollow,
				FingerDirection = fingerDirection,
				Offset = offset.HasValue ? offset.Value : Vector3.zero
			};
		}

		/// <summary>
		/// GUIArrowDetails stays null when omitted, and FingerDirection keeps its enum default for
		/// arrows.
		/// </summary>
		public static GUIPointer Arrow(Vector2 position, GUIArrowDetails guiArrowDetails = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Arrow,
				AttachType = GUIPointerAttachType.Simple,
				Position = position,
				GUIArrowDetails = guiArrowDetails
			};
		}

		public static GUIPointer ArrowAtTarget(RectTransform target, GUIArrowDetails guiArrowDetails = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Arrow,
				AttachType = GUIPointerAttachType.AtTarget,
				Target = target,
				GUIArrowDetails = guiArrowDetails
			};
		}

		public static GUIPointer ArrowFollower(Transform targetToFollow, GUIArrowDetails guiArrowDetails = null, Vector3? offset = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Arrow,
				AttachType = GUIPointerAttachType.Follower,
				TargetToFollow = targetToFollow,
				Offset = offset.HasValue ? offset.Value : Vector3.zero,
				GUIArrowDetails = guiArrowDetails
			};
		}

		public static GUIPointer Circle(Vector2 position, Vector2? scale = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Circle,
				AttachType = GUIPointerAttachType.Simple,
				Position = position,
				Scale = scale.HasValue ? scale.Value : new Vector2(circleDefaultScale, circleDefaultScale)
			};
		}

		/// <summary>
		/// Target may be null; the tutorial steps call this with null, which leaves Target unset.
		/// </summary>
		public static GUIPointer CircleAtTarget(RectTransform target = null, Vector2? scale = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Circle,
				AttachType = GUIPointerAttachType.AtTarget,
				Target = target,
				Scale = scale.HasValue ? scale.Value : new Vector2(circleDefaultScale, circleDefaultScale)
			};
		}

		/// <summary>
		/// Offset comes before scale here, e.g. passing (0, 1, 0) and Vector2.one * 5 stores Offset
		/// (0, 1, 0) and Scale (5, 5).
		/// </summary>
		public static GUIPointer CircleFollower(Transform targetToFollow, Vector3? offset = null, Vector2? scale = null)
		{
			return new GUIPointer
			{
				Type = GUIPointerType.Circle,
				AttachType = GUIPointerAttachType.Follower,
				TargetToFollow = targetToFollow,
				Offset = offset.HasValue ? offset.Value : Vector3.zero,
				Scale = scale.HasValue ? scale.Value : new Vector2(circleDefaultScale, circleDefaultScale)
			};
		}
		
		/// <summary>
		/// Type, AttachType, Scale, FingerDirection and GUIArrowDetails have private setters, so
		/// only the factories set them; the position and target fields stay writable afterwards.
		/// </summary>
		[JsonProperty] public GUIPointerType Type { get; private set; }
		[JsonProperty] public GUIPointerAttachType AttachType { get; private set; }
		[JsonProperty] public Vector3 Position { get; set; }
		[JsonProperty] public RectTransform Target { get; set; }
		[JsonProperty] public Transform TargetToFollow { get; set; }
		[JsonProperty] public Vector3 Offset { get; set; }
		[JsonProperty] public Vector2 Scale { get; private set; }
		[JsonProperty] public FingerDirection FingerDirection { get; private set; }
		[JsonProperty] public GUIArrowDetails GUIArrowDetails { get; private set; }
	}
}
