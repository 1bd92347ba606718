/*
 * Lets the local player aim a skill with a pointer before it is cast. Capture stores the skill,
 * sizes and hides a target marker, and builds a range outline for summon skills; a coroutine then
 * hooks the pointer down, drag and up events at the end of the frame. Pointer down shows the
 * marker, and drag moves it to the ground point under the pointer. Pointer up checks or adjusts
 * the target, then either raises the cast events through FinishCapture or resets the player's
 * skill. Both FinishCapture and CancelCapture destroy the range outline, hide the marker, clear
 * targetSkill, unhook the pointer events and drop the auto-clear subscribers.
 */
using System.Collections;
using ZenleRix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Core.Enums;
using Core.Delegates;
using Core.InGameModels.Skills;
using Core.InGameModels;

public class SkillInputController : DestroyableSingleton<SkillInputController>
{
	/// <summary>
	/// Cyan accept tint, written as 0-255 components scaled into Unity's 0-1 range.
	/// </summary>
	public static Color summonColorAccept = new Color(34f / 255f, 190f / 255f, 210f / 255f);
	public static Color summonColorDecline = Color.red;

	public Material summonRangeMarkerMaterial;
	public Transform spawnEntityMarker;
	public Transform spawnCancelPointerPrefab;

	private Skill targetSkill;
	private Transform targetSkillMarker;
	private Vector3 targetPos;
	/// <summary>
	/// Set by the pointer that pressed down. Hold and up events from any other pointer are ignored.
	/// </summary>
	private int targetPointerId;
	private Transform rangeMarker;

	/// <summary>
	/// Per-renderer material instances on the summon marker that carry _Color. UpdateMarkerPos
	/// recolors them on every move.
	/// </summary>
	List<Material> summonMarkersMaterials = new List<Material>();

	public event OnSkillAccept onSkillCast;
	/// <summary>
	/// The AutoClear events are set to null after each finish or cancel, so their subscribers hear
	/// about one capture only.
	/// </summary>
	public event OnSkillAccept onSkillCastAutoClear;
	public event OnSkillCancel onSkillCancel;
	public event OnSkillCancel onSkillCancelAutoClear;
	public event OnSkillCapture onSkillStartedCapturing;
	
	public static bool IsCapturing
	{
		get
		{
			return DestroyableSingleton<SkillInputController>.instance != null && DestroyableSingleton<SkillInputController>.instance.targetSkill != null;
		}
	}

	public static bool IsCapturingSummonSkill
	{
		get
		{
			return IsCapturing && DestroyableSingleton<SkillInputController>.instance.TargetSkill.Category == SkillCategory.Summon;
		}
	}

	public Skill TargetSkill
	{
		get { return targetSkill; }
	}

    /// <summary>
    /// While this is set, a Casted skill released close to ForcePosition on screen is aimed at
    /// ForcePosition.
    /// </summary>
    public bool EnableForcePosition { get; private set; }
    public Vector3 ForcePosition { get; private set; }
    
	public void Capture(Skill skill)
	{
        // Capturing over an existing capture first cancels the old one, which raises its cancel
        // events.
        if (targetSkill != null)
        {
            Debug.LogWarning("Before capture last skill wasnt canceled " + targetSkill.name + " >> " + skill.name);
            CancelCapture();
        }
        
		targetSkill = skill;
		// The pointer hooks are attached later, at the end of this frame, by RegisterEvents.
		StartCoroutine(RegisterEvents());

        float scaleMult = 1;
        
		if (targetSkill.AreaTargetMarker != null)
		{
			targetSkill.AreaTargetMarker.parent = transform;
			targetSkillMarker = targetSkill.AreaTargetMarker;
		}
		else
		{
			targetSkillMarker = spawnEntityMarker;
            // scaleMult only affects the range-sized branch below, because summon markers are
            // reset to unit scale.
            scaleMult = 1.1f;
		}

	    try
	    {
	        if (targetSkill.Category == SkillCategory.Summon)
	        {
	            // A radius of 10 matches the 10-unit limit (squared distance 100) used when
	            // validating summon targets.
	            CreateSummonRangeMarker(Player.LocalPlayer.Hero.Position, 10f);

	            targetSkillMarker.localScale = Vector3.one;
	            targetSkillMarker.gameObject.SetActive(true);

	            var rends = targetSkillMarker.GetComponentsInChildren<Renderer>();
                summonMarkersMaterials.Clear();
	            foreach (Renderer rend in rends)
	            {
	                if (rend.sharedMaterial.HasProperty("_Color"))
	                {
                        // Accessing rend.material creates an instance per renderer, so tinting it
                        // leaves the shared material unchanged.
                        summonMarkersMaterials.Add(rend.material);
	                }
	            }
	        }
	        else
	        {
	            // Non-summon skills are cast to ScriptableSkill. If the cast or a lookup throws,
	            // the catch logs the error and the marker keeps its earlier scale.
	            float s = skill.CalcStr(((Core.InGameModels.Skills.ScriptableSkill) skill).GetScriptableVal(SkillInputType.ExplosionRange, false));
	            float s2 = 0;
	            if (skill.SkillInputsDict.ContainsKey(SkillInputType.SecondaryExplosionRange))
	            {
	                s2 = skill.CalcStr(((Core.InGameModels.Skills.ScriptableSkill) skill).GetScriptableVal(SkillInputType.SecondaryExplosionRange, false));
	            }

	            s = s + s2;
	            // Example: an explosion range of 2 plus a secondary range of 1 gives a scale of 6,
	            // or 6.6 on the default spawn marker.
	            s *= 2;
	            targetSkillMarker.localScale = new Vector3(s, s, s) * scaleMult;
	        }
	    }
	    catch (System.Exception e)
	    {
	        Debug.LogError(e);
	    }

	    // hide marker, else scale glitch
		if (targetSkillMarker)
		{
			targetSkillMarker.gameObject.SetActive(false);
		}

		if (onSkillStartedCapturing != null)
		{
            onSkillStartedCapturing(skill);
		}
	}

	public void CancelCapture(Skill skill = null)
	{
	    // A cancel that names a skill other than the captured one is ignored; passing null cancels
	    // whatever is captured.
	    if (skill != null && skill != targetSkill)
	    {
	        return;
	    }

	    try
	    {
	        // The handlers run inside a try so that a throwing subscriber cannot skip the cleanup
	        // below. They receive targetSkill, which is null if nothing was captured.
	        if (onSkillCancel != null)
	        {
	            onSkillCancel(targetSkill);
	        }

	        if (onSkillCancelAutoClear != null)
	        {
	            onSkillCancelAutoClear(targetSkill);
	        }
	    }
	    catch (System.Exception e)
	    {
	        Debug.LogError("CancelCaptureErr: " + e);
	    }

        if (rangeMarker != null)
            Destroy(rangeMarker.gameObject);

		if (targetSkillMarker)
		{
			targetSkillMarker.gameObject.SetActive(false);
		}

        if (targetSkill)
        {
            Debug.Log("Canceled skill " + targetSkill.SkillCodeName);
        }

		// Clearing targetSkill makes IsCapturing false and stops Update from moving the range
		// outline.
		targetSkill = null;

		UnregisterEvents();
	}

	public void ForceSkillInputPosition(Vector3 pos)
    {
        ForcePosition = pos;
        EnableForcePosition = true;
    }

    public void UnForceSkillInputPosition()
    {
        EnableForcePosition = false;
    }

	protected void FinishCapture()
	{
	    try
	    {
	        if (onSkillCast != null)
	        {
	            // Subscribers receive targetPos after any snapping or clamping done in
	            // OnPointerUp.
	            onSkillCast(targetSkill, targetPos);
	        }

	        if (onSkillCastAutoClear != null)
	        {
	            onSkillCastAutoClear(targetSkill, targetPos);
	        }
	    }
	    catch (System.Exception e)
	    {
	        Debug.LogError("FinishCapture err: " + e);
	    }

		if (rangeMarker != null)
			Destroy(rangeMarker.gameObject);

		if (targetSkillMarker != null)
		{
			targetSkillMarker.gameObject.SetActive(false);
		}

		targetSkill = null;

		UnregisterEvents();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unhooks the handlers so that PointerController stops calling into a destroyed
		// controller.
		UnregisterEvents();
	}

	private IEnumerator RegisterEvents()
	{
		yield return new WaitForEndOfFrame();

		// A capture cancelled in the frame it began has already unregistered: nothing is aimed.
		if (targetSkill == null)
			yield break;

		// Removing each handler before adding it keeps every handler attached only once across
		// repeated captures.
		PointerController.instance.eventMainPointerUp -= OnPointerUp;
		PointerController.instance.eventMainPointerUp += OnPointerUp;
		PointerController.instance.eventMainPointerDown -= OnPointerDown;
		PointerController.instance.eventMainPointerDown += OnPointerDown;
		PointerController.instance.eventMainPointerDragMove -= OnPointerHold;
		PointerController.instance.eventMainPointerDragMove += OnPointerHold;
	}

	private void UnregisterEvents()
	{
		if (PointerController.instance)
		{
			PointerController.instance.eventMainPointerUp -= OnPointerUp;
			PointerController.instance.eventMainPointerDown -= OnPointerDown;
			PointerController.instance.eventMainPointerDragMove -= OnPointerHold;
		}

        // Only the auto-clear subscribers are dropped; onSkillCast, onSkillCancel and
        // onSkillStartedCapturing keep theirs.
        onSkillCancelAutoClear = null;
        onSkillCastAutoClear = null;
	}

	private void Update()
	{
		// update summon range marker pos
		if (IsCapturing && targetSkill.Category == SkillCategory.Summon && rangeMarker)
		{
			// The outline moves with the hero, but its mesh keeps the navmesh shape sampled when
			// the capture began.
			rangeMarker.position = Player.LocalPlayer.Hero.Position;
		}
	}

	private void OnPointerHold(int id, Vector2 screenPos)
	{
		if (targetPointerId != id)
			return;

		UpdateMarkerPos(screenPos);
	}

	private void OnPointerDown(int id, Vector2 screenPos)
	{
		// A press that began over the GUI does not start aiming, and targetPointerId keeps its
		// earlier value.
		if (PointerController.instance.currentPointers[id].isOverGUIOnPhaseBegin)
		{
			return;
		}

		targetPointerId = id;
		targetSkillMarker.gameObject.SetActive(true);
		UpdateMarkerPos(screenPos);
	}

	private void OnPointerUp(int id, Vector2 screenPos)
	{
		if (targetPointerId != id)
        {
            return;
        }
        
        if(targetSkill != null
           && targetSkill.Category == SkillCategory.Casted
           && EnableForcePosition)
        {
     		if(DestroyableSingleton<CameraController>.instance == null)
                return;
     		 
                Vector3 forcePosScreen = DestroyableSingleton<CameraController>.instance.Cam.WorldToScreenPoint(ForcePosition);
                float deltaSq = (forcePosScreen.ToVec2XY() - screenPos).sqrMagnitude;
                // The limit is in screen pixels. Within 55 px the aimed point is kept, between 55
                // and 137.5 px the target snaps to ForcePosition, and beyond 137.5 px the release
                // is ignored with no cast and no reset.
                float maxDelta = 55;
            if (deltaSq > maxDelta*maxDelta)
            {
                if (deltaSq > maxDelta * 2.5f*(maxDelta*2.5f))
                {
                    return;
                }
                targetPos = ForcePosition;
            }
        }

		if (targetSkill != null)
		{
			NavMeshHit navHit;
		    // Non-summon skills and summons that can go anywhere always pass. Other summons need
		    // the target within 10 units of the hero and a navmesh path to it that is not blocked.
		    bool canCast = targetSkill.Category != SkillCategory.Summon
		                   || targetSkill.CanSummonAnywhere;
            if (!canCast)
            {
                canCast = (targetPos - Player.LocalPlayer.Hero.Position).sqrMagnitude <= 100 && !NavmeshRaycastForSummon(Player.LocalPlayer.Hero.Position, targetPos, out navHit, true);
            }
            // A summon target that fails the check is moved rather than rejected. If the navmesh
            // is blocked, the target goes to the blocking point, capped at 10 units from the hero;
            // if it is not blocked, the target must be too far, so it goes 9 units along the same
            // direction. Example: an open target 15 units away lands 9 units away.
            if (!canCast)
            {
                if (NavmeshRaycastForSummon(Player.LocalPlayer.Hero.Position, targetPos, out navHit, true))
                {
                    if (navHit.distance > 10)
                    {
                        targetPos = Player.LocalPlayer.Hero.Position +
                                    (navHit.position - Player.LocalPlayer.Hero.Position).normalized * 10;
                    }
                    else
                    {
                        targetPos = navHit.position;
                    }
                }
                else
                {
                    targetPos = Player.LocalPlayer.Hero.Position +
                        (targetPos - Player.LocalPlayer.Hero.Position).normalized*9;
                }

                canCast = true;
            }

		    // A release that ends over the GUI falls through to the reset below.
		    if (canCast && !PointerController.instance.currentPointers[id].isOverGUIBeforePhaseEnd)
			{
				FinishCapture();
				return;
			}
		}

		// RESET

        if (!GUIGameplayHUDSkills.isUsingSkillsBlocked)
        {
            Player.LocalPlayer.CancelSkill();
            targetSkillMarker.gameObject.SetActive(false);
            FXPoolController.CreateFxEffect(spawnCancelPointerPrefab, FXPoolController.Transform, targetPos, Quaternion.identity);
        }
	}

	private void UpdateMarkerPos(Vector2 screenPos)
	{
		// The pointer ray is intersected with the ground plane at the map's groundY.
		targetPos =
			MathSupport.CalcHitPointWithGround(
				DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay(screenPos),
				DestroyableSingleton<MapSettings>.instance.groundY);

		if (targetSkillMarker == null)
			return;

		if (!targetSkillMarker.gameObject.activeSelf)
		{
			targetSkillMarker.gameObject.SetActive(true);
		}

		targetSkillMarker.position = targetPos;

		// These are the same two tests OnPointerUp applies. Here they only tint the marker with
		// the decline colour, while on release they move the target instead.
		if (targetSkill.Category == SkillCategory.Summon)
		{
			Color col = summonColorAccept;

			NavMeshHit navHit;
			if (NavmeshRaycastForSummon(Player.LocalPlayer.Hero.Position, targetPos, out navHit, true))
			{
                col = summonColorDecline;
            }

            if ( (targetPos - Player.LocalPlayer.Hero.Position).sqrMagnitude > 100)
            {
                col = summonColorDecline;
            }

            foreach (Material mat in summonMarkersMaterials)
			{
				mat.SetColor("_Color", col);
			}
		}
	}

	/// <summary>
	/// Builds a flat fan mesh from a centre vertex and 100 rim vertices spaced 3.6 degrees apart.
	/// Each rim ray is shortened to the point where a navmesh raycast from the centre stops.
	/// </summary>
	private void CreateSummonRangeMarker(Vector3 middlePos, float radius)
    {
        GameObject rMarker = new GameObject("SummonRangeMarker");
        rangeMarker = rMarker.transform;
		rangeMarker.parent = FXPoolController.Transform;

        MeshFilter meshFilter = rMarker.AddComponent<MeshFilter>();
        MeshRenderer rend = rMarker.AddComponent<MeshRenderer>();
        rend.material = new Material(summonRangeMarkerMaterial);
        rend.material.SetFloat("_Radius", radius);

        float rad = 0;
        int divisions = 100;
        float angle = 360f/divisions;

        Vector3[] verts = new Vector3[divisions + 1];
        List<int> tris = new List<int>();
        int idx = 0;
        verts[idx++] = Vector3.zero;

        NavMeshHit tempNavH;
        // The centre is snapped onto the navmesh if a point lies within 1 unit.
        if (NavMesh.SamplePosition(middlePos, out tempNavH, 1, -1))
        {
            middlePos = tempNavH.position;
        }

        for (int i = 0; i < divisions; i++)
        {
            tris.Add(0);
            tris.Add(idx);
            tris.Add(idx+1);

            Vector3 dir = Quaternion.AngleAxis(rad, Vector3.up)* Vector3.forward;
            Vector3 hitPos = dir*radius;

            NavMeshHit nav;
            if (NavmeshRaycastForSummon(middlePos, middlePos + hitPos, out nav))
            {
                float nsDistXZ = (nav.position - middlePos).MagnitudeXZ();
                // A stop point farther than 1 unit but inside the radius shortens that ray. A stop
                // point within 1 unit holds the ray at 1 unit, so the outline does not shrink to
                // the centre.
                if (nsDistXZ > 1)
                {
                    if (nsDistXZ < radius)
                    {
                        hitPos = dir*nsDistXZ;
                    }
                }
                else
                {
                    hitPos = dir;
                }
            }

            // Vertices are offsets local to the marker object, which Update places at the hero's
            // position.
            hitPos.y = 0.1f;
            verts[idx++] = hitPos;

            rad += angle;
        }

        // The last triangle would reference vertex 101, but only indices 0 to 100 exist. Rewiring
        // it to vertex 1 closes the fan, so (0, 100, 101) becomes (0, 100, 1).
        tris[tris.Count - 1] = 1;

        Mesh mesh = new Mesh();
        mesh.name = rMarker.name + "Mesh";
        mesh.vertices = verts;
        mesh.triangles = tris.ToArray();
        mesh.RecalculateBounds();
        meshFilter.sharedMesh = mesh;
    }

    /// <summary>
    /// Returns true when the navmesh raycast stops before reaching endPos, with navHit holding the
    /// stop point.
    /// </summary>
    private bool NavmeshRaycastForSummon(Vector3 startPos, Vector3 endPos, out NavMeshHit navHit, bool sampleStartPos = false)
    {
        // hack for start position, sometimes start position is in nonavigatable transitional place (between navigatable and nonnavigatable)
        NavMeshHit navHitForStart;
        if (sampleStartPos && NavMesh.SamplePosition(startPos, out navHitForStart, 1, -1))
        {
            startPos = navHitForStart.position;
        }
       
        if(NavMesh.Raycast(startPos, endPos, out navHit, -1))
        {
            return true;
        }

        return false;
    }
}
