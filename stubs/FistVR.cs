// Stand-in for the game's own classes (namespace FistVR), which cannot run here: only the members that
// src/ and the host example call. The firearm moves nothing by itself; its lever and hammer fields change
// only when the host or src/ sets them. A sound or a haptic buzz prints one line instead of playing.
using System;
using UnityEngine;

namespace FistVR
{
    /// <summary>The game sends FVRUpdate every frame and SimpleInteraction when a hand taps the object.</summary>
    public class FVRInteractiveObject : MonoBehaviour
    {
        public bool IsHeld;
        public FVRViveHand m_hand;

        public virtual void Awake()
        {
        }

        public virtual void SimpleInteraction(FVRViveHand hand)
        {
        }

        public virtual void FVRUpdate()
        {
        }
    }

    public class LeverActionFirearm : FVRInteractiveObject
    {
        public enum ZPos
        {
            Forward,
            Middle,
            Rear
        }

        /// <summary>x is the lever's rear (fully open) angle, y its forward angle.</summary>
        public Vector2 LeverAngleRange;
        public Transform Hammer;
        public ZPos m_curLeverPos = ZPos.Forward;
        public float m_curLeverRot;
        public float m_tarLeverRot;
        public float m_leverRotSpeed;
        public bool m_isSpinning;
        public bool m_isHammerCocked;
        public float m_rackingDisplacement;
        public bool m_isActionMovingForward;

        public void PlayAudioAsHandling(AudioEvent audioEvent, Vector3 position)
        {
            Console.WriteLine("sound: PlayAudioAsHandling at " + position);
        }

        public void PlayAudioEvent(FirearmAudioEventType type, float volume)
        {
            Console.WriteLine("sound: PlayAudioEvent " + type + " volume " + volume);
        }
    }

    public enum FirearmAudioEventType
    {
        Safety,
        TriggerReset,
        CatchOnSlide
    }

    public class AudioEvent
    {
    }

    public static class SM
    {
        public static void PlayGenericSound(AudioEvent audioEvent, Vector3 position)
        {
            Console.WriteLine("sound: SM.PlayGenericSound at " + position);
        }
    }

    /// <summary>The host sets the input each frame; Down and Up hold for that frame only.</summary>
    public class HandInput
    {
        public bool AXButtonDown;
        public bool TouchpadDown;
        public bool TouchpadPressed;
        public bool TouchpadUp;
        public Vector2 TouchpadAxes;
    }

    /// <summary>Names the haptic patterns that a hand can play.</summary>
    public class HandBuzzer
    {
        public string Buzz_OnHoverInteractive = "Buzz_OnHoverInteractive";
    }

    public class FVRViveHand
    {
        public bool IsInStreamlinedMode;
        public HandInput Input = new HandInput();
        public HandBuzzer Buzzer = new HandBuzzer();

        public void Buzz(string pattern)
        {
            Console.WriteLine("buzz: " + pattern);
        }
    }
}
