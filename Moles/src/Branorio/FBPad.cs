/*
 * Keeps two snapshots of up to four XNA gamepads, this frame and last frame, so callers can read
 * current state and also detect edges such as a button going down. Init fills both snapshots
 * before any query, and Update must run once per frame: it moves the new snapshot into the old
 * one, polls again, and counts down any timed rumble. Every query reads the newest snapshot,
 * except ButtonPressed and ButtonReleased, which compare it with the previous one. The stick
 * direction tests share one fixed threshold.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Branorio
{
  class FBPad
  {
    private const int kMaxPads = 4;

    private static GamePadState[] m_oldPadStates = new GamePadState[kMaxPads];
    private static GamePadState[] m_newPadStates = new GamePadState[kMaxPads];

    /// <summary>
    /// Time left on each pad's rumble, in the same units as the dt passed to Update; zero means no
    /// timed rumble is running.
    /// </summary>
    private static float[] ms_rumbleTimer = new float[kMaxPads];

    /// <summary>
    /// A stick axis must go past this value, in magnitude, to count as a direction, so a
    /// half-tilted stick reports nothing.
    /// </summary>
    private static float m_stickPush = 0.9f;

    public enum ThumbSticks
    {
      left,
      right
    }

    public static void Init()
    {
      for (int i = 0; i < kMaxPads; i++)
      {
        m_oldPadStates[i]=GamePad.GetState((PlayerIndex)i);
        m_newPadStates[i]=GamePad.GetState((PlayerIndex)i);
      }
    }

    public static void Update(float dt)
    {
      for (int i = 0; i < kMaxPads; i++)
      {
        // The shift has to happen before the new poll, so the old array holds last frame's state;
        // the edge tests depend on it.
        m_oldPadStates[i] = m_newPadStates[i];
        m_newPadStates[i] = GamePad.GetState((PlayerIndex)i);

        // Example: Rumble with duration 0.5 and dt 0.2 gives 0.3, then 0.1, then -0.1, so
        // vibration stops on the third Update. Calling Rumble with zero amount also leaves the
        // timer at 0.
        if (ms_rumbleTimer[i] > 0)
        {
          ms_rumbleTimer[i] -= dt;
          if (ms_rumbleTimer[i] <= 0)
          {
            ms_rumbleTimer[i] = 0;
            Rumble((PlayerIndex)i, 0, 0);
          }
        }
      }
    }

    public static bool Connected(PlayerIndex idx)
    {
      return m_newPadStates[(int)idx].IsConnected;
    }

    /// <summary>
    /// Sets both motors to the same strength. A duration of zero or less leaves the vibration
    /// running, because Update only counts down positive timers.
    /// </summary>
    public static void Rumble(PlayerIndex idx, float amount, float duration)
    {
      GamePad.SetVibration(idx, amount, amount);
      ms_rumbleTimer[(int)idx] = duration;
    }


    public static float LeftTrigger(PlayerIndex idx)
    {
      return m_newPadStates[(int)idx].Triggers.Left;
    }

    public static float RightTrigger(PlayerIndex idx)
    {
      return m_newPadStates[(int)idx].Triggers.Right;
    }


    public static bool StickUp(PlayerIndex idx, ThumbSticks stick)
    {
      if (stick == ThumbSticks.left)
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Left.Y > m_stickPush);
      }
      else
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Right.Y > m_stickPush);    
      }
    }

    public static bool StickDown(PlayerIndex idx, ThumbSticks stick)
    {
      // In this method and the two after it, the second block is unlabelled. It is reached only
      // when the left-stick branch did not return, so it acts as the right-stick case.
      if (stick == ThumbSticks.left)
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Left.Y < -m_stickPush);
      }
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Right.Y < -m_stickPush);
      }
    }

    public static bool StickRight(PlayerIndex idx, ThumbSticks stick)
    {
      if (stick == ThumbSticks.left)
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Left.X > m_stickPush);
      }
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Right.X > m_stickPush);
      }
    }


    public static bool StickLeft(PlayerIndex idx, ThumbSticks stick)
    {
      if (stick == ThumbSticks.left)
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Left.X < -m_stickPush);
      }
      {
        return (m_newPadStates[(int)idx].ThumbSticks.Right.X < -m_stickPush);
      }
    }

    public static bool ButtonDown(PlayerIndex idx, Buttons button)
    {
      return (m_newPadStates[(int)idx].IsButtonDown(button));
    }

    public static bool ButtonUp(PlayerIndex idx, Buttons button)
    {
      return (m_newPadStates[(int)idx].IsButtonUp(button));
    }

    // Does what pressed should!
    public static bool ButtonPressed(PlayerIndex idx, Buttons button)
    {
  			// True only on the first frame of a press: the button is down now and was up in the
  			// previous snapshot. Holding the button gives false from the next Update on.
  			return ( (m_newPadStates[(int)idx].IsButtonDown(button)) &&
					       (m_oldPadStates[(int)idx].IsButtonUp(button) ) );
    }

    public static bool ButtonReleased(PlayerIndex idx, Buttons button)
    {
      // The mirror of ButtonPressed: true only on the frame the button comes back up.
      return ((m_newPadStates[(int)idx].IsButtonUp(button)) &&
              (m_oldPadStates[(int)idx].IsButtonDown(button)));
    }

    public static GamePadThumbSticks GetThumbSticks(PlayerIndex idx)
    {
      return m_newPadStates[(int)idx].ThumbSticks;
    }


    public static bool IsAnalogInput(PlayerIndex idx, ThumbSticks stick)
    {
      // Tests for exact non-zero values with no threshold, unlike the stick direction tests.
      if (stick == ThumbSticks.left)
      {
        return ((m_newPadStates[(int)idx].ThumbSticks.Left.X != 0) || (m_newPadStates[(int)idx].ThumbSticks.Left.Y) != 0);
      }
      else
      {
        return ((m_newPadStates[(int)idx].ThumbSticks.Right.X != 0) || (m_newPadStates[(int)idx].ThumbSticks.Right.Y) != 0);
      }
    }
  }
}
