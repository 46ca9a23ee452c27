/*
 * Plays a scripted handling session on one RifleHost and prints a state line after each step. The
 * steps are safety toggles, cocking by short touchpad presses, a decocking hold, a shot, a full
 * lever stroke back and forward with a dust-cover tap at each end, and streamlined-mode safety.
 * Every step runs on the same static host, so each one starts from the state the step before left.
 */
using System;
using FistVR;

/// <summary>Plays one handling sequence through both components and prints what can be seen after each step.</summary>
public static class Program
{
    private static RifleHost s_host = new RifleHost();

    public static void Main()
    {
        s_host.Helper.EnableDebugLogging = true;
        s_host.Cover.EnableDebugLogging = true;
        s_host.Awake();
        Show("spawned");

        // The second argument is the number of frames the button is held: 1 is a short press, and
        // 30 is the half-second hold named in the labels.
        s_host.Press(RifleHost.Top, 1);
        Show("safety on (touchpad top)");
        s_host.Press(RifleHost.Top, 1);
        Show("safety off (touchpad top)");
        s_host.Press(RifleHost.Bottom, 1);
        Show("short press bottom: half cock");
        s_host.Press(RifleHost.Bottom, 1);
        Show("short press bottom: full cock");
        s_host.Press(RifleHost.Bottom, 30);
        Show("hold bottom 0.5 s: decock");
        s_host.Press(RifleHost.Bottom, 1);
        s_host.Press(RifleHost.Bottom, 1);
        Show("two short presses: full cock");
        // Clearing the cocked flag is how the shot is played; frames are then run so the hammer
        // can follow it.
        s_host.Firearm.m_isHammerCocked = false;
        s_host.Frame();
        s_host.Frame();
        Show("shot: the firearm clears its hammer");

        foreach (float rot in new float[] { -15.0f, -30.0f, -45.0f, -52.0f, -60.0f })
        {
            // The firearm's cocked flag is set again only at -60, the end of the rearward stroke.
            if (rot == -60.0f) s_host.Firearm.m_isHammerCocked = true;
            s_host.MoveLever(rot);
            Show("lever back to " + rot);
        }
        s_host.Cover.SimpleInteraction(s_host.Hand);
        s_host.Frame();
        Show("tap on the cover with the lever back");

        // The forward stroke is played with the action marked as moving forward, and the mark is
        // cleared before the next cover tap.
        s_host.Firearm.m_isActionMovingForward = true;
        foreach (float rot in new float[] { -45.0f, -30.0f, -15.0f, -6.0f, 0.0f })
        {
            s_host.MoveLever(rot);
            Show("lever forward to " + rot);
        }
        s_host.Firearm.m_isActionMovingForward = false;
        s_host.Cover.SimpleInteraction(s_host.Hand);
        s_host.Frame();
        Show("tap on the cover with the lever forward");

        s_host.Hand.IsInStreamlinedMode = true;
        s_host.Hand.Input.AXButtonDown = true;
        s_host.Frame();
        s_host.Frame();
        s_host.Frame();
        Show("streamlined: safety on by A/X");
    }

    private static void Show(string step)
    {
        LeverActionFirearm firearm = s_host.Firearm;
        // Columns are hammer x angle, latch z angle, the firearm's cocked flag, the lever target
        // and the cover position; "0.#" prints at most one decimal.
        Console.WriteLine("== {0,-40} hammer {1,4:0.#}  latch {2,3:0.#}  cocked {3,-5}  lever target {4,4:0.#}  cover {5}",
            step, s_host.Hammer.localEulerAngles.x, s_host.Latch.localEulerAngles.z, firearm.m_isHammerCocked,
            firearm.m_tarLeverRot, s_host.CoverGeo.localPosition);
    }
}
