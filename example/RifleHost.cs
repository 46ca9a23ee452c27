using FistVR;
using UnityEngine;

/// <summary>
/// The game's part: builds the rifle and sets its fields as the prefab would, sends Awake once, then
/// steps frames with the hand's input, Update to the rifle's components and FVRUpdate to the cover.
/// </summary>
public class RifleHost
{
    public static readonly Vector2 Top = Vector2.up;
    public static readonly Vector2 Bottom = -Vector2.up;

    public readonly GameObject Rifle = new GameObject("Rifle");
    public readonly Transform Hammer = new GameObject("Hammer").transform;
    public readonly Transform Latch = new GameObject("SafetyLatch").transform;
    public readonly Transform CoverGeo = new GameObject("DustCoverGeo").transform;
    public readonly FVRViveHand Hand = new FVRViveHand();
    public readonly LeverActionFirearm Firearm;
    public readonly LeverActionRifleHelper Helper;
    public readonly LeverActionDustCover Cover;

    public RifleHost()
    {
        Firearm = Rifle.AddComponent<LeverActionFirearm>();
        Firearm.LeverAngleRange = new Vector2(-60.0f, 0.0f);
        Firearm.m_leverRotSpeed = 700.0f;
        Firearm.Hammer = Hammer;
        Hammer.parent = Rifle.transform;
        Latch.parent = Rifle.transform;
        Helper = Rifle.AddComponent<LeverActionRifleHelper>();
        Helper.SafetyLatch = Latch;

        GameObject cover = new GameObject("DustCover");
        cover.transform.parent = Rifle.transform;
        CoverGeo.parent = cover.transform;
        CoverGeo.localPosition = new Vector3(0.0f, 0.03f, 0.0f);
        Cover = cover.AddComponent<LeverActionDustCover>();
        Cover.DustCoverGeo = CoverGeo;
        Cover.AudEvent_CoverOpen = new AudioEvent();
        Cover.AudEvent_CoverClose = new AudioEvent();
    }

    /// <summary>Spawn: Awake once, then the hand takes hold of the rifle.</summary>
    public void Awake()
    {
        Rifle.BroadcastMessage("Awake");
        Firearm.IsHeld = true;
        Firearm.m_hand = Hand;
    }

    public void Frame()
    {
        Time.deltaTime = 1.0f / 60.0f;
        Rifle.BroadcastMessage("Update");
        Cover.FVRUpdate();
        Hand.Input = new HandInput();
    }

    /// <summary>Presses the touchpad at the given direction for some frames, releases it, and lets two frames pass.</summary>
    public void Press(Vector2 axes, int frames)
    {
        for (int i = 0; i <= frames + 2; i++)
        {
            Hand.Input.TouchpadDown = i == 0;
            Hand.Input.TouchpadPressed = i < frames;
            Hand.Input.TouchpadUp = i == frames;
            Hand.Input.TouchpadAxes = axes;
            Frame();
        }
    }

    /// <summary>The hand holds the lever at this angle for one frame, as the game's firearm would.</summary>
    public void MoveLever(float rot)
    {
        Firearm.m_curLeverRot = rot;
        Firearm.m_tarLeverRot = rot;
        Firearm.m_curLeverPos = rot >= Firearm.LeverAngleRange.y ? LeverActionFirearm.ZPos.Forward
            : rot <= Firearm.LeverAngleRange.x ? LeverActionFirearm.ZPos.Rear : LeverActionFirearm.ZPos.Middle;
        Frame();
    }
}
