/*
 * Checks the rifle helper through RifleHost: what Awake takes over and resets, the touchpad safety
 * and hammer notches, how the hammer follows the firearm's cocked flag and the lever, the lever
 * detents, streamlined input, and how safety and assistance change these. Expected angles are
 * hammer x 0 down, -18 half cock and -36 full cock, and latch z 0 off and 30 on.
 */
using UnityEngine;
using Xunit;

public class RifleHelperTests : HostTests
{
    [Fact]
    public void AwakeTakesTheFirearmsHammerAndSetsStartAngles()
    {
        Host.Hammer.localEulerAngles = new Vector3(20.0f, 10.0f, 0.0f);
        Host.Latch.localEulerAngles = new Vector3(0.0f, 5.0f, 12.0f);
        Host.Awake();

        // Awake takes the hammer away from the firearm, leaving its field null, and sets lever
        // speed to 360 with assistance; without assistance the speed is 700.
        Assert.Null(Host.Firearm.Hammer);
        Assert.Equal(360.0f, Host.Firearm.m_leverRotSpeed);
        Assert.Equal(new Vector3(0.0f, 10.0f, 0.0f), Host.Hammer.localEulerAngles);
        // Only the driven axis is zeroed, hammer x and latch z; the other axes are kept.
        Assert.Equal(new Vector3(0.0f, 5.0f, 0.0f), Host.Latch.localEulerAngles);
    }

    [Fact]
    public void WithoutFirearmAwakeLogsAndFramesDoNothing()
    {
        GameObject rifle = new GameObject("Rifle");
        LeverActionRifleHelper helper = rifle.AddComponent<LeverActionRifleHelper>();
        helper.Hammer = Host.Hammer;
        Host.Hammer.localEulerAngles = new Vector3(20.0f, 0.0f, 0.0f);

        rifle.BroadcastMessage("Awake");
        rifle.BroadcastMessage("Update");

        Assert.Equal(1, Printed("Error: [LeverActionRifleHelper] Missing LeverActionFirearm"));
        // With no firearm Awake logs one error and Update leaves the hammer where it was.
        Assert.Equal(20.0f, Host.Hammer.localEulerAngles.x);
    }

    [Fact]
    public void TouchpadTopTogglesSafetyThatBlocksRaisingTheHammerAndTheLever()
    {
        Host.Awake();
        Host.Press(RifleHost.Top, 1);
        Assert.Equal(30.0f, Host.Latch.localEulerAngles.z);
        Assert.Equal(1, Printed("PlayAudioEvent Safety"));

        Host.Press(RifleHost.Bottom, 1);
        // With safety on a short press leaves the hammer down, and a lever pulled to -30 is sent
        // back to 0 after one frame.
        Assert.Equal(0.0f, Host.Hammer.localEulerAngles.x);
        Host.Firearm.m_curLeverRot = -30.0f;
        Host.Firearm.m_tarLeverRot = -30.0f;
        Host.Frame();
        Assert.Equal(0.0f, Host.Firearm.m_tarLeverRot);

        Host.Press(RifleHost.Top, 1);
        Assert.Equal(0.0f, Host.Latch.localEulerAngles.z);
    }

    [Fact]
    public void ShortPressesCockInTwoNotchesAndAHoldDecocksOnce()
    {
        Host.Awake();
        Host.Press(RifleHost.Bottom, 1);
        Assert.Equal(-18.0f, Host.Hammer.localEulerAngles.x);
        Assert.False(Host.Firearm.m_isHammerCocked);
        Host.MoveLever(-30.0f);
        // At half cock the lever target is forced back to 0.
        Assert.Equal(0.0f, Host.Firearm.m_tarLeverRot);
        Host.MoveLever(0.0f);

        Host.Press(RifleHost.Bottom, 1);
        Assert.Equal(-36.0f, Host.Hammer.localEulerAngles.x);
        Assert.True(Host.Firearm.m_isHammerCocked);
        Assert.Equal(1, Printed("PlayAudioEvent CatchOnSlide"));

        // 0.5 s: decocks once past 0.35 s, and the release after the hold does not half cock.
        Host.Press(RifleHost.Bottom, 30);
        Assert.Equal(0.0f, Host.Hammer.localEulerAngles.x);
        Assert.False(Host.Firearm.m_isHammerCocked);
        Assert.Equal(2, Printed("PlayAudioEvent TriggerReset"));
    }

    [Fact]
    public void HammerFollowsTheFirearmAndTheLever()
    {
        Host.Awake();
        Host.Press(RifleHost.Bottom, 1);
        Host.Press(RifleHost.Bottom, 1);
        Host.Firearm.m_isHammerCocked = false;
        Host.Frame();
        Host.Frame();
        // Clearing the flag, as a shot does, brings the hammer down after two frames.
        Assert.Equal(0.0f, Host.Hammer.localEulerAngles.x);

        Host.MoveLever(-30.0f);
        // Opening the lever raises a fallen hammer to half cock.
        Assert.Equal(-18.0f, Host.Hammer.localEulerAngles.x);

        Host.Firearm.m_isHammerCocked = true;
        Host.MoveLever(-60.0f);
        Host.MoveLever(0.0f);
        // A full stroke with the flag set leaves the hammer at full cock.
        Assert.Equal(-36.0f, Host.Hammer.localEulerAngles.x);
        Assert.True(Host.Firearm.m_isHammerCocked);
    }

    [Fact]
    public void LeverSnapsOpenPastTheForwardThresholdAndHomeInsideTheRear()
    {
        Host.Awake();
        Host.MoveLever(-6.0f);
        Host.MoveLever(-45.0f);
        Assert.Equal(-45.0f, Host.Firearm.m_tarLeverRot);
        Host.MoveLever(-52.0f);
        // Going back, -45 is followed as it is, but -52 snaps the target to -60 with one buzz;
        // leaving and reentering the rear detent buzzes again.
        Assert.Equal(-60.0f, Host.Firearm.m_tarLeverRot);
        Host.MoveLever(-55.0f);
        Assert.Equal(1, Printed("buzz: Buzz_OnHoverInteractive"));
        Host.MoveLever(-45.0f);
        Host.MoveLever(-52.0f);
        Assert.Equal(2, Printed("buzz: Buzz_OnHoverInteractive"));

        Host.Firearm.m_isActionMovingForward = true;
        Host.MoveLever(-55.0f);
        Assert.Equal(-55.0f, Host.Firearm.m_tarLeverRot);
        Host.MoveLever(-30.0f);
        Assert.Equal(-30.0f, Host.Firearm.m_tarLeverRot);
        Host.MoveLever(-6.0f);
        // Moving forward, -55 and -30 are kept, and -6 snaps to 0 with a third buzz.
        Assert.Equal(0.0f, Host.Firearm.m_tarLeverRot);
        Assert.Equal(3, Printed("buzz: Buzz_OnHoverInteractive"));
    }

    [Fact]
    public void StreamlinedModeUsesAXForSafetyAndAnyTouchpadPressForTheHammer()
    {
        Host.Hand.IsInStreamlinedMode = true;
        Host.Awake();
        // In streamlined mode a top press acts on the hammer, not the safety: one frame gives half
        // cock, and a 30-frame hold decocks.
        Host.Press(RifleHost.Top, 1);
        Assert.Equal(0.0f, Host.Latch.localEulerAngles.z);
        Assert.Equal(-18.0f, Host.Hammer.localEulerAngles.x);
        Host.Press(RifleHost.Top, 30);
        Assert.Equal(0.0f, Host.Hammer.localEulerAngles.x);

        Host.Hand.Input.AXButtonDown = true;
        Host.Frame();
        Host.Frame();
        Host.Frame();
        // A/X held for three frames turns safety on.
        Assert.Equal(30.0f, Host.Latch.localEulerAngles.z);
    }

    [Fact]
    public void SafetyKeepsAFullCockFromFiringButAllowsDecocking()
    {
        Host.Awake();
        Host.Press(RifleHost.Bottom, 1);
        Host.Press(RifleHost.Bottom, 1);
        Host.Press(RifleHost.Top, 1);
        // Safety on clears the firearm's cocked flag but leaves the hammer drawn at -36; safety
        // off gives the flag back.
        Assert.False(Host.Firearm.m_isHammerCocked);
        Assert.Equal(-36.0f, Host.Hammer.localEulerAngles.x);
        Host.Press(RifleHost.Top, 1);
        Assert.True(Host.Firearm.m_isHammerCocked);

        Host.Press(RifleHost.Top, 1);
        // A hold still decocks while safety is on.
        Host.Press(RifleHost.Bottom, 30);
        Host.Press(RifleHost.Top, 1);
        Assert.Equal(0.0f, Host.Hammer.localEulerAngles.x);
        Assert.False(Host.Firearm.m_isHammerCocked);
    }

    [Fact]
    public void NoDetentsWithoutAssistanceOrInHalfCock()
    {
        Host.Helper.UseLeverAssistance = false;
        Host.Awake();
        Assert.Equal(700.0f, Host.Firearm.m_leverRotSpeed);
        Host.MoveLever(-52.0f);
        // Without assistance -52 is kept, with no snap to -60.
        Assert.Equal(-52.0f, Host.Firearm.m_tarLeverRot);

        RifleHost halfCocked = new RifleHost();
        halfCocked.Awake();
        halfCocked.Press(RifleHost.Bottom, 1);
        halfCocked.MoveLever(-52.0f);
        // Expects no buzz line at all, including from the half-cocked rifle at -52.
        Assert.Equal(0, Printed("buzz:"));
    }
}
