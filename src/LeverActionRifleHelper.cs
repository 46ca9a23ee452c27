/*
 * Adds a three-position hammer, a manual safety latch and lever snap assistance to a
 * LeverActionFirearm. Awake takes over the hammer transform by clearing the firearm's Hammer field
 * and can override the lever speed. Each Update then runs in a fixed order: read safety input,
 * read hammer input, reconcile the hammer state with the firearm's m_isHammerCocked and apply
 * blocks, apply lever detents, and animate. The component shares state with the firearm by writing
 * its public fields every frame: m_isHammerCocked, m_tarLeverRot, m_rackingDisplacement and
 * m_isSpinning.
 */
using UnityEngine;
using FistVR;

public class LeverActionRifleHelper : MonoBehaviour
{
    public enum HammerState
    {
        Uncocked,
        HalfCock,
        FullCock
    }

    public enum HelperAxis
    {
        X,
        Y,
        Z
    }

    [Header("Component References")]
    [Tooltip("Reference to the LeverActionFirearm. Automatically detected if null.")]
    public LeverActionFirearm Firearm;
    [Tooltip("Moving hammer transform. Can be assigned here; the base firearm's Hammer field is safely cleared at runtime to prevent conflicts.")]
    public Transform Hammer;
    [Tooltip("Optional rotating safety clasp/latch transform.")]
    public Transform SafetyLatch;
    [Tooltip("Enables verbose console logging for debugging.")]
    public bool EnableDebugLogging = false;

    [Header("Axis Configuration")]
    [Tooltip("Local rotation axis for the hammer.")]
    public HelperAxis HammerAxis = HelperAxis.X;
    [Tooltip("Local rotation axis for the safety latch.")]
    public HelperAxis SafetyAxis = HelperAxis.Z;

    [Header("Hammer Angles")]
    [Tooltip("Rotation angle of the hammer when resting against firing pin.")]
    public float HammerUncockedAngle = 0.0f;
    [Tooltip("Rotation angle of the hammer in half-cock safety notch.")]
    public float HammerHalfCockAngle = -18.0f;
    [Tooltip("Rotation angle of the hammer at full cock.")]
    public float HammerFullCockAngle = -36.0f;
    [Tooltip("Speed of hammer movement in degrees per second.")]
    public float HammerSpeed = 1200.0f;

    [Header("Safety Configuration")]
    [Tooltip("Enables manual safety toggle.")]
    public bool HasSafetyLatch = true;
    [Tooltip("Rotation angle of the latch when safety is ON.")]
    public float SafetyOnAngle = 30.0f;
    [Tooltip("Rotation angle of the latch when safety is OFF.")]
    public float SafetyOffAngle = 0.0f;
    [Tooltip("Speed of safety latch rotation in degrees per second.")]
    public float SafetySpeed = 720.0f;

    [Header("Audio Events")]
    [Tooltip("Sound played when hammer reaches full cock.")]
    public AudioEvent AudEvent_HammerCock;
    [Tooltip("Sound played when hammer reaches half cock.")]
    public AudioEvent AudEvent_HammerHalfCock;
    [Tooltip("Sound played when hammer is manually decocked.")]
    public AudioEvent AudEvent_HammerDecock;
    [Tooltip("Sound played when safety latch is toggled.")]
    public AudioEvent AudEvent_Safety;

    [Header("Lever Throw Assist")]
    [Tooltip("Smooths racking speed and applies snap detents to prevent shortstroking.")]
    public bool UseLeverAssistance = true;
    [Tooltip("Custom lever rotation speed. Vanilla defaults to 700.")]
    public float CustomLeverRotSpeed = 360.0f;
    [Range(0.6f, 0.95f)]
    [Tooltip("Percentage of forward travel where the lever snaps open.")]
    public float ForwardSnapThreshold = 0.85f;
    [Range(0.05f, 0.4f)]
    [Tooltip("Percentage of rearward travel where the lever snaps into battery.")]
    public float RearSnapThreshold = 0.15f;

    /// <summary>
    /// Resolved firearm used by all per-frame logic. If it stays null, Update returns at once.
    /// </summary>
    private LeverActionFirearm m_firearm;
    private HammerState m_hammerState = HammerState.Uncocked;
    private bool m_isSafetyEngaged = false;

    /// <summary>
    /// Hammer and latch angles are in degrees. The current angles chase the target angles through
    /// MoveTowards in AnimateComponents.
    /// </summary>
    private float m_curHammerAngle;
    private float m_tarHammerAngle;
    private float m_curSafetyAngle;
    private float m_tarSafetyAngle;

    /// <summary>
    /// Authored local Euler angles. ApplyAxisRotation overwrites only one axis of these.
    /// </summary>
    private Vector3 m_initialSafetyRot;
    private Vector3 m_initialHammerRot;

    /// <summary>
    /// Seconds the hammer touchpad input has been held in the current press. It separates a short
    /// tap (advance) from a hold (decock).
    /// </summary>
    private float m_stickHoldTime = 0.0f;
    /// <summary>
    /// Set once a hold has decocked, so the same press cannot decock again or advance on release.
    /// </summary>
    private bool m_hasHandledHold = false;
    private bool m_hasBuzzedForward = false;
    private bool m_hasBuzzedRear = false;
    /// <summary>
    /// Previous frame's m_isHammerCocked, kept so UpdateMechanicalState reacts only to changes made
    /// by the firearm.
    /// </summary>
    private bool m_lastWasHammerCocked = false;

    private void Awake()
    {
        if (Firearm != null)
        {
            m_firearm = Firearm;
        }
        else
        {
            // Looks only on this same GameObject, not on parents.
            m_firearm = GetComponent<LeverActionFirearm>();
        }

        if (m_firearm == null)
        {
            Debug.LogError("[LeverActionRifleHelper] Missing LeverActionFirearm on object!");
            return;
        }

        // 1. Disable base firearm's hammer rotation logic to prevent it from snapping back to 0.
        if (m_firearm.Hammer != null)
        {
            if (Hammer == null)
            {
                // An explicitly assigned Hammer takes priority; the firearm's transform is adopted
                // only when none was set.
                Hammer = m_firearm.Hammer;
            }
            m_firearm.Hammer = null;
        }

        // 2. Adjust base lever speed for smooth assisted rack
        if (UseLeverAssistance)
        {
            // The override happens once, here; toggling UseLeverAssistance later does not restore
            // the firearm's speed.
            m_firearm.m_leverRotSpeed = CustomLeverRotSpeed;
        }

        // 3. Cache initial geometry adjustments
        if (SafetyLatch != null)
        {
            m_initialSafetyRot = SafetyLatch.localEulerAngles;
            m_curSafetyAngle = SafetyOffAngle;
            m_tarSafetyAngle = SafetyOffAngle;
            // Snapping to SafetyOffAngle means the latch always starts in the off pose, matching
            // m_isSafetyEngaged = false.
            ApplyAxisRotation(SafetyLatch, SafetyAxis, m_curSafetyAngle, m_initialSafetyRot);
        }

        if (Hammer != null)
        {
            m_initialHammerRot = Hammer.localEulerAngles;
            m_curHammerAngle = HammerUncockedAngle;
            m_tarHammerAngle = HammerUncockedAngle;
            ApplyAxisRotation(Hammer, HammerAxis, m_curHammerAngle, m_initialHammerRot);
        }
    }

    private void Update()
    {
        if (m_firearm == null) return;

        // Inputs run before UpdateMechanicalState so a tap is reconciled and enforced in the same
        // frame. Detents follow so they see that frame's blocked state, and animation comes last.
        UpdateSafetyInput();
        UpdateHammerInput();
        UpdateMechanicalState();
        UpdateLeverDetents();
        AnimateComponents();
    }

    private void UpdateSafetyInput()
    {
        // The latch can only be toggled while the firearm is held by a hand.
        if (!HasSafetyLatch || !m_firearm.IsHeld || m_firearm.m_hand == null) return;

        FVRViveHand hand = m_firearm.m_hand;
        bool triggered = false;

        // Check touchpad tap or secondary face button
        if (hand.IsInStreamlinedMode)
        {
            if (hand.Input.AXButtonDown)
            {
                triggered = true;
            }
        }
        else
        {
            // Outside streamlined mode, only a touchpad press within 45° of straight up counts.
            if (hand.Input.TouchpadDown && Vector2.Angle(hand.Input.TouchpadAxes, Vector2.up) < 45f)
            {
                triggered = true;
            }
        }

        if (triggered)
        {
            m_isSafetyEngaged = !m_isSafetyEngaged;
            // Toggling only retargets the latch angle; AnimateComponents moves the latch over
            // later frames.
            m_tarSafetyAngle = m_isSafetyEngaged ? SafetyOnAngle : SafetyOffAngle;

            if (AudEvent_Safety != null)
            {
                m_firearm.PlayAudioAsHandling(AudEvent_Safety, transform.position);
            }
            else
            {
                m_firearm.PlayAudioEvent(FirearmAudioEventType.Safety, 1.0f);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionRifleHelper] Safety Engaged: " + m_isSafetyEngaged);
            }
        }
    }

    private void UpdateHammerInput()
    {
        // Releasing the firearm clears hold tracking so a partial hold does not carry over to the
        // next grab.
        if (!m_firearm.IsHeld || m_firearm.m_hand == null)
        {
            m_stickHoldTime = 0.0f;
            m_hasHandledHold = false;
            return;
        }

        FVRViveHand hand = m_firearm.m_hand;

        if (hand.IsInStreamlinedMode)
        {
            if (hand.Input.TouchpadPressed)
            {
                m_stickHoldTime += Time.deltaTime;

                // With the 0.35 s threshold, a press held for 0.4 s decocks while still held, and
                // the later release then does nothing. A 0.2 s tap advances the hammer on release.
                if (m_stickHoldTime > 0.35f && !m_hasHandledHold)
                {
                    m_hasHandledHold = true;
                    DecockHammer();
                }
            }

            if (hand.Input.TouchpadUp)
            {
                if (m_stickHoldTime <= 0.35f && !m_hasHandledHold)
                {
                    AdvanceHammer();
                }
                m_stickHoldTime = 0.0f;
                m_hasHandledHold = false;
            }
        }
        else
        {
            if (hand.Input.TouchpadPressed && 
                Vector2.Angle(hand.Input.TouchpadAxes, -Vector2.up) < 45f)
            {
                m_stickHoldTime += Time.deltaTime;
                // The firearm's m_isSpinning flag is cleared on every frame the downward press is
                // held.
                m_firearm.m_isSpinning = false;

                if (m_stickHoldTime > 0.35f && !m_hasHandledHold)
                {
                    m_hasHandledHold = true;
                    DecockHammer();
                }
            }

            if (hand.Input.TouchpadUp)
            {
                // On release the touchpad must still point down within 45°, otherwise the tap is
                // dropped without advancing.
                if (m_stickHoldTime <= 0.35f && !m_hasHandledHold && 
                    Vector2.Angle(hand.Input.TouchpadAxes, -Vector2.up) < 45f)
                {
                    AdvanceHammer();
                }
                m_stickHoldTime = 0.0f;
                m_hasHandledHold = false;
            }
        }
    }

    private void AdvanceHammer()
    {
        // AdvanceHammer steps Uncocked → HalfCock → FullCock, one notch per tap. It does nothing
        // at FullCock or while the safety is on.
        if (m_isSafetyEngaged) return;

        if (m_hammerState == HammerState.Uncocked)
        {
            m_hammerState = HammerState.HalfCock;
            m_firearm.m_isHammerCocked = false;

            if (AudEvent_HammerHalfCock != null)
            {
                m_firearm.PlayAudioAsHandling(AudEvent_HammerHalfCock, transform.position);
            }
            else
            {
                m_firearm.PlayAudioEvent(FirearmAudioEventType.TriggerReset, 1.0f);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionRifleHelper] Hammer set to Half-Cock.");
            }
        }
        else if (m_hammerState == HammerState.HalfCock)
        {
            m_hammerState = HammerState.FullCock;
            m_firearm.m_isHammerCocked = true;

            if (AudEvent_HammerCock != null)
            {
                m_firearm.PlayAudioAsHandling(AudEvent_HammerCock, transform.position);
            }
            else
            {
                m_firearm.PlayAudioEvent(FirearmAudioEventType.CatchOnSlide, 1.0f);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionRifleHelper] Hammer set to Full-Cock.");
            }
        }
    }

    private void DecockHammer()
    {
        // DecockHammer ignores the safety, so a hold can drop the hammer from either cocked notch
        // even with the latch engaged.
        if (m_hammerState == HammerState.FullCock || m_hammerState == HammerState.HalfCock)
        {
            m_hammerState = HammerState.Uncocked;
            m_firearm.m_isHammerCocked = false;

            if (AudEvent_HammerDecock != null)
            {
                m_firearm.PlayAudioAsHandling(AudEvent_HammerDecock, transform.position);
            }
            else
            {
                m_firearm.PlayAudioEvent(FirearmAudioEventType.TriggerReset, 1.0f);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionRifleHelper] Hammer Decocked to Uncocked.");
            }
        }
    }

    private void UpdateMechanicalState()
    {
        // Sync changes from base fire action (e.g. dry fire clears hammer cock)
        if (m_firearm.m_isHammerCocked && !m_lastWasHammerCocked)
        {
            m_hammerState = HammerState.FullCock;
        }
        else if (!m_firearm.m_isHammerCocked && m_lastWasHammerCocked)
        {
            if (!m_isSafetyEngaged && m_hammerState != HammerState.HalfCock)
            {
                m_hammerState = HammerState.Uncocked;
            }
        }

        m_lastWasHammerCocked = m_firearm.m_isHammerCocked;

        // Safety feature: Blocks firing action and lever cycling while safety is on or hammer is in safety notch
        if (m_isSafetyEngaged || m_hammerState == HammerState.HalfCock)
        {
            m_firearm.m_isHammerCocked = false;
            m_firearm.m_tarLeverRot = m_firearm.LeverAngleRange.y;
            m_firearm.m_rackingDisplacement = 0.0f;
        }
        else if (m_hammerState == HammerState.FullCock)
        {
            // FullCock is pushed back into the firearm each frame, overriding any clearing of the
            // flag on the firearm's side.
            m_firearm.m_isHammerCocked = true;
        }
    }

    private void UpdateLeverDetents()
    {
        if (m_isSafetyEngaged || m_hammerState == HammerState.HalfCock) return;
        if (!UseLeverAssistance) return;

        float range = m_firearm.LeverAngleRange.x - m_firearm.LeverAngleRange.y;
        // t is 0 at LeverAngleRange.y and 1 at LeverAngleRange.x, whatever the signs. For example,
        // with y = 0 and x = -70, a rotation of -63 gives t = 0.9, which is past the default 0.85
        // forward threshold.
        float t = (m_firearm.m_curLeverRot - m_firearm.LeverAngleRange.y) / range;

        // 1. Forward Snap Threshold
        if (t >= ForwardSnapThreshold && !m_firearm.m_isActionMovingForward)
        {
            // Retargeting the lever to the far end completes the throw once it is past the
            // threshold and not moving forward.
            m_firearm.m_tarLeverRot = m_firearm.LeverAngleRange.x;
            // Haptic buzz fires once per crossing and resets when t falls back below the
            // threshold or the action moves forward.
            if (!m_hasBuzzedForward)
            {
                m_hasBuzzedForward = true;
                if (m_firearm.m_hand != null)
                {
                    m_firearm.m_hand.Buzz(m_firearm.m_hand.Buzzer.Buzz_OnHoverInteractive);
                }
            }
        }
        else
        {
            m_hasBuzzedForward = false;
        }

        // 2. Rear Snap Threshold
        if (t <= RearSnapThreshold && m_firearm.m_isActionMovingForward)
        {
            // While the action moves forward and t is at or below RearSnapThreshold, the lever is
            // pulled fully to LeverAngleRange.y. For example, t = 0.1 with the default 0.15 snaps
            // it home.
            m_firearm.m_tarLeverRot = m_firearm.LeverAngleRange.y;
            if (!m_hasBuzzedRear)
            {
                m_hasBuzzedRear = true;
                if (m_firearm.m_hand != null)
                {
                    m_firearm.m_hand.Buzz(m_firearm.m_hand.Buzzer.Buzz_OnHoverInteractive);
                }
            }
        }
        else
        {
            m_hasBuzzedRear = false;
        }
    }

    private void AnimateComponents()
    {
        // 1. Animate Hammer
        if (Hammer != null)
        {
            if (m_hammerState == HammerState.FullCock)
            {
                m_tarHammerAngle = HammerFullCockAngle;
            }
            else if (m_hammerState == HammerState.HalfCock)
            {
                m_tarHammerAngle = HammerHalfCockAngle;
            }
            else
            {
                // Follow the lever's cycling position.
                float t = Mathf.InverseLerp(m_firearm.LeverAngleRange.y, m_firearm.LeverAngleRange.x, m_firearm.m_curLeverRot);
                m_tarHammerAngle = Mathf.Lerp(HammerUncockedAngle, HammerFullCockAngle, t);
            }

            // The hammer is moved and rewritten every frame, unlike the latch, because its target
            // can change continuously with the lever.
            m_curHammerAngle = Mathf.MoveTowards(m_curHammerAngle, m_tarHammerAngle, Time.deltaTime * HammerSpeed);
            ApplyAxisRotation(Hammer, HammerAxis, m_curHammerAngle, m_initialHammerRot);
        }

        // 2. Animate Safety Latch
        if (SafetyLatch != null)
        {
            // The 0.01° deadband skips transform writes once the latch has settled.
            if (Mathf.Abs(m_tarSafetyAngle - m_curSafetyAngle) > 0.01f)
            {
                m_curSafetyAngle = Mathf.MoveTowards(m_curSafetyAngle, m_tarSafetyAngle, Time.deltaTime * SafetySpeed);
                ApplyAxisRotation(SafetyLatch, SafetyAxis, m_curSafetyAngle, m_initialSafetyRot);
            }
        }
    }

    private void ApplyAxisRotation(Transform t, HelperAxis axis, float angle, Vector3 initialEuler)
    {
        // Only the chosen component is replaced, in degrees, so the other two axes keep the
        // authored Euler values.
        Vector3 rot = initialEuler;
        if (axis == HelperAxis.X) rot.x = angle;
        else if (axis == HelperAxis.Y) rot.y = angle;
        else rot.z = angle;
        t.localEulerAngles = rot;
    }
}
