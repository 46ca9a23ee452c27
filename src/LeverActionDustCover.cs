/*
 * Provides a tap-operated dust cover for a lever-action firearm that slides or swings one local
 * axis of a transform between a closed value and an open value. Awake resolves the firearm and the
 * moving transform, caches the starting local pose and snaps the cover to its starting state. A
 * hand tap calls Open or Close, and FVRUpdate opens the cover by itself once the lever leaves its
 * forward position. Open and Close only set a target and a speed; FVRUpdate then eases the current
 * value toward that target each frame and writes it onto the transform.
 */
using UnityEngine;
using FistVR;

public class LeverActionDustCover : FVRInteractiveObject
{
    public enum CoverInterpMode
    {
        Translate,
        Rotate
    }

    public enum CoverAxis
    {
        X,
        Y,
        Z
    }

    [Tooltip("Reference to the parent lever action firearm. Automatically found if null.")]
    public LeverActionFirearm Firearm;
    [Tooltip("The moving transform of the dust cover.")]
    public Transform DustCoverGeo;
    [Tooltip("Sound played when the dust cover snaps open.")]
    public AudioEvent AudEvent_CoverOpen;
    [Tooltip("Sound played when the dust cover slides closed.")]
    public AudioEvent AudEvent_CoverClose;
    [Tooltip("Enables verbose console logging for debugging.")]
    public bool EnableDebugLogging = false;

    [Tooltip("Determines whether the dust cover translates linearly or rotates open.")]
    public CoverInterpMode Mode = CoverInterpMode.Translate;
    [Tooltip("The local axis along which the dust cover moves or rotates.")]
    public CoverAxis MotionAxis = CoverAxis.Z;
    [Tooltip("Position (or angle) when fully closed.")]
    public float ClosedVal = 0.0f;
    [Tooltip("Position (or angle) when fully open.")]
    public float OpenVal = -0.05f;
    [Tooltip("Speed when opening automatically from lever action.")]
    public float OpenSpeed = 1900.0f;
    [Tooltip("Speed when closing manually.")]
    public float CloseSpeed = 800.0f;

    [Tooltip("If true, the dust cover initializes in the open position upon spawn.")]
    public bool StartsOpen = false;

    /// <summary>
    /// Value currently written to the transform, as a local position or an Euler angle in degrees
    /// depending on Mode.
    /// </summary>
    private float m_curVal;
    /// <summary>
    /// Goal that Open and Close set and FVRUpdate moves m_curVal toward.
    /// </summary>
    private float m_tarVal;
    /// <summary>
    /// Units per second for the MoveTowards step, swapped between OpenSpeed and CloseSpeed on each
    /// state change.
    /// </summary>
    private float m_curSpeed;
    private bool m_isOpen = false;
    private Vector3 m_initialLocalPos;
    private Vector3 m_initialLocalRot;

    public override void Awake()
    {
        base.Awake();

        if (Firearm == null)
        {
            Firearm = GetComponentInParent<LeverActionFirearm>();
        }

        if (DustCoverGeo == null)
        {
            DustCoverGeo = transform;
        }

        // Cached before any value is applied, so the two axes this component does not drive keep
        // their authored values.
        m_initialLocalPos = DustCoverGeo.localPosition;
        m_initialLocalRot = DustCoverGeo.localEulerAngles;

        if (StartsOpen)
        {
            m_isOpen = true;
            m_curVal = OpenVal;
            m_tarVal = OpenVal;
            m_curSpeed = OpenSpeed;
        }
        else
        {
            m_isOpen = false;
            m_curVal = ClosedVal;
            m_tarVal = ClosedVal;
            m_curSpeed = CloseSpeed;
        }

        // Applied at once so the cover appears in its starting state without animating in on the
        // first frames.
        ApplyTransformValue(m_curVal);
    }

    public override void SimpleInteraction(FVRViveHand hand)
    {
        base.SimpleInteraction(hand);

        if (m_isOpen)
        {
            // If user taps it closed while open
            if (Firearm == null || Firearm.m_curLeverPos == LeverActionFirearm.ZPos.Forward)
            {
                Close();
            }
            else
            {
                // If lever action is open, prevent manual close
                if (EnableDebugLogging)
                {
                    Debug.Log("[LeverActionDustCover] Cannot close dust cover while lever action is open.");
                }
            }
        }
        else
        {
            // If user taps it open
            Open();
        }
    }

    public override void FVRUpdate()
    {
        base.FVRUpdate();

        // Automatically sync with the Lever Action if they pull back the lever
        if (Firearm != null)
        {
            if (!m_isOpen)
            {
                // Syncing only opens the cover and never closes it. It opens when the lever zone
                // is not Forward, or when the rotation drops more than 2 below LeverAngleRange.y.
                // For example, with y = 0, a rotation of -2.5 triggers Open.
                if (Firearm.m_curLeverPos != LeverActionFirearm.ZPos.Forward || 
                    (Firearm.m_curLeverRot < (Firearm.LeverAngleRange.y - 2.0f)))
                {
                    // Lever has left the forward position.
                    Open();
                }
            }
        }

        // Smooth interpolation
        if (Mathf.Abs(m_tarVal - m_curVal) > 0.0005f)
        {
            // The step per frame is deltaTime × speed. With the default OpenSpeed of 1900 at 90
            // fps that is about 21 units, so the default translate travel of 0.05 finishes in a
            // single frame. Updates stop once the gap is within 0.0005.
            m_curVal = Mathf.MoveTowards(m_curVal, m_tarVal, Time.deltaTime * m_curSpeed);
            ApplyTransformValue(m_curVal);
        }
    }

    public void Open()
    {
        // The state guard makes repeated calls do nothing, so the sound plays once per real
        // change.
        if (!m_isOpen)
        {
            m_isOpen = true;
            m_tarVal = OpenVal;
            m_curSpeed = OpenSpeed;
            
            // Audio goes through the firearm's handling audio when a firearm exists, and through
            // the generic sound manager otherwise.
            if (Firearm != null && AudEvent_CoverOpen != null)
            {
                Firearm.PlayAudioAsHandling(AudEvent_CoverOpen, transform.position);
            }
            else if (AudEvent_CoverOpen != null)
            {
                SM.PlayGenericSound(AudEvent_CoverOpen, transform.position);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionDustCover] Cover Opened.");
            }
        }
    }

    public void Close()
    {
        if (m_isOpen)
        {
            m_isOpen = false;
            m_tarVal = ClosedVal;
            m_curSpeed = CloseSpeed;

            if (Firearm != null && AudEvent_CoverClose != null)
            {
                Firearm.PlayAudioAsHandling(AudEvent_CoverClose, transform.position);
            }
            else if (AudEvent_CoverClose != null)
            {
                SM.PlayGenericSound(AudEvent_CoverClose, transform.position);
            }

            if (EnableDebugLogging)
            {
                Debug.Log("[LeverActionDustCover] Cover Closed.");
            }
        }
    }

    private void ApplyTransformValue(float val)
    {
        // ApplyTransformValue replaces one component of the cached initial pose with val. In
        // Rotate mode val is written into localEulerAngles as degrees.
        if (DustCoverGeo == null) return;

        if (Mode == CoverInterpMode.Translate)
        {
            Vector3 localPos = m_initialLocalPos;
            if (MotionAxis == CoverAxis.X) localPos.x = val;
            else if (MotionAxis == CoverAxis.Y) localPos.y = val;
            else localPos.z = val;
            DustCoverGeo.localPosition = localPos;
        }
        else
        {
            Vector3 localRot = m_initialLocalRot;
            if (MotionAxis == CoverAxis.X) localRot.x = val;
            else if (MotionAxis == CoverAxis.Y) localRot.y = val;
            else localRot.z = val;
            DustCoverGeo.localEulerAngles = localRot;
        }
    }
}
