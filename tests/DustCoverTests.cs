/*
 * Checks the dust cover as RifleHost builds it: where Awake puts it, when a tap opens or closes
 * it, how it opens by itself as the lever leaves forward, rotate mode, and a cover with no
 * firearm. Host and Printed come from HostTests; Printed counts printed lines with the given text.
 */
using FistVR;
using UnityEngine;
using Xunit;

public class DustCoverTests : HostTests
{
    [Fact]
    public void SpawnsClosedOrOpenAtOnceOnItsAxis()
    {
        Host.CoverGeo.localPosition = new Vector3(0.01f, 0.03f, 0.2f);
        Host.Awake();
        // Awake resets only the motion axis, Z by default, to the closed value 0; x and y keep
        // their 0.01 and 0.03.
        Assert.Equal(new Vector3(0.01f, 0.03f, 0.0f), Host.CoverGeo.localPosition);

        RifleHost open = new RifleHost();
        open.Cover.StartsOpen = true;
        open.Cover.MotionAxis = LeverActionDustCover.CoverAxis.X;
        open.Awake();
        // Starting open puts the X axis straight at -0.05, with no animation.
        Assert.Equal(new Vector3(-0.05f, 0.03f, 0.0f), open.CoverGeo.localPosition);
    }

    [Fact]
    public void TapOpensAndClosesOnlyWithTheLeverForward()
    {
        Host.Awake();
        Host.Cover.SimpleInteraction(Host.Hand);
        Host.Frame();
        Assert.Equal(-0.05f, Host.CoverGeo.localPosition.z);

        Host.MoveLever(-30.0f);
        Host.Cover.SimpleInteraction(Host.Hand);
        Host.Frame();
        // With the lever at -30 the tap is ignored and the cover stays open.
        Assert.Equal(-0.05f, Host.CoverGeo.localPosition.z);

        Host.MoveLever(0.0f);
        Host.Cover.SimpleInteraction(Host.Hand);
        Host.Frame();
        Assert.Equal(0.0f, Host.CoverGeo.localPosition.z);
        Assert.Equal(2, Printed("sound: PlayAudioAsHandling"));
    }

    [Fact]
    public void OpensByItselfOnceTheLeverLeavesForward()
    {
        Host.Cover.OpenSpeed = 1.2f;
        Host.Awake();
        Host.Firearm.m_curLeverRot = -1.0f;
        Host.Frame();
        Assert.Equal(0.0f, Host.CoverGeo.localPosition.z);

        Host.Firearm.m_curLeverRot = -3.0f;
        Host.Frame();
        // -1 still counts as forward and -3 does not; at 1.2 per second and 1/60 s frames the
        // cover moves 0.02 each frame: -0.02, -0.04, then clamped at -0.05.
        Assert.Equal(-0.02f, Host.CoverGeo.localPosition.z, 5);
        Host.Frame();
        Host.Frame();
        Assert.Equal(-0.05f, Host.CoverGeo.localPosition.z);
        Assert.Equal(1, Printed("sound: PlayAudioAsHandling"));

        RifleHost leftForward = new RifleHost();
        leftForward.Awake();
        // Only the lever position state changes here, and that alone opens the cover.
        leftForward.Firearm.m_curLeverPos = LeverActionFirearm.ZPos.Middle;
        leftForward.Frame();
        Assert.Equal(-0.05f, leftForward.CoverGeo.localPosition.z);
    }

    [Fact]
    public void RotateModeTurnsOnlyTheChosenAxis()
    {
        Host.Cover.Mode = LeverActionDustCover.CoverInterpMode.Rotate;
        Host.Cover.MotionAxis = LeverActionDustCover.CoverAxis.Y;
        Host.Cover.OpenVal = 80.0f;
        Host.CoverGeo.localEulerAngles = new Vector3(10.0f, 5.0f, 0.0f);
        Host.Awake();
        // Only Y is zeroed; X keeps its 10.
        Assert.Equal(new Vector3(10.0f, 0.0f, 0.0f), Host.CoverGeo.localEulerAngles);

        Host.Cover.SimpleInteraction(Host.Hand);
        Host.Frame();
        Host.Frame();
        Host.Frame();
        Assert.Equal(new Vector3(10.0f, 80.0f, 0.0f), Host.CoverGeo.localEulerAngles);
        // The position keeps its 0.03, so rotate mode leaves position alone.
        Assert.Equal(0.03f, Host.CoverGeo.localPosition.y);
    }

    [Fact]
    public void WithoutFirearmTapsOpenAndCloseThroughTheGenericSound()
    {
        GameObject coverObject = new GameObject("DustCover");
        LeverActionDustCover cover = coverObject.AddComponent<LeverActionDustCover>();
        cover.AudEvent_CoverOpen = new AudioEvent();
        cover.AudEvent_CoverClose = new AudioEvent();
        coverObject.BroadcastMessage("Awake");
        // With no host, deltaTime is set and FVRUpdate is called by hand.
        Time.deltaTime = 1.0f / 60.0f;

        cover.SimpleInteraction(Host.Hand);
        cover.FVRUpdate();
        Assert.Equal(-0.05f, coverObject.transform.localPosition.z);
        cover.SimpleInteraction(Host.Hand);
        cover.FVRUpdate();
        Assert.Equal(0.0f, coverObject.transform.localPosition.z);
        Assert.Equal(2, Printed("sound: SM.PlayGenericSound"));
    }
}
