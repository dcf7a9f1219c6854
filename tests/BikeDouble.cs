using System.Collections.Generic;
using UnityEngine;

// A test's own bike: a double of the bike SDK's Java class dorlatro/bike/unity/BikeAPI with the
// same public members as the stand-in (stubs/Java/BikeAPI.cs), but already connected (status 2)
// with the lobby service there. It is a test's own bike: the stand-in keeps the SDK's
// developer-key check (it always refuses), and a test that needs a bike registers this class in
// its place with Register(), after `new GameRun()` and before game.Start(). The game makes its own instance through the JNI bridge, so what the bike
// reports is set through the static members: the turn and speed readings, the bike id, and button
// events in a queue read one at a time by GetButtonEvent.
public class BikeDouble
{
    // The handlebar's hardware button ids as BikeInput maps them at start.
    public const int L_UP = 16;
    public const int L_LEFT = 15;
    public const int L_RIGHT = 13;
    public const int L_DOWN = 14;
    public const int R_UP = 12;
    public const int R_LEFT = 11;
    public const int R_RIGHT = 9;
    public const int R_DOWN = 10;

    /// <summary>The raw steering reading (GetTurnValue).</summary>
    public static int Turn;
    /// <summary>The raw wheel speed reading (GetSpeedValue).</summary>
    public static int Speed;
    /// <summary>The bike's id (GetBikeID).</summary>
    public static string BikeId = "B1";
    /// <summary>The last resistance the game set (SetMagnetResist).</summary>
    public static int MagnetResist;
    /// <summary>The last SWControlMagnetResist flag the game set.</summary>
    public static bool SoftwareResist;

    private static readonly Queue<int> s_events = new Queue<int>();

    /// <summary>Makes this class answer for the bike's Java class, with no readings and no events.</summary>
    public static void Register()
    {
        Turn = 0;
        Speed = 0;
        BikeId = "B1";
        MagnetResist = 0;
        SoftwareResist = false;
        s_events.Clear();
        AndroidJNI.Register("dorlatro/bike/unity/BikeAPI", typeof(BikeDouble));
    }

    /// <summary>Queues a raw button event as the SDK gives it: (button id &lt;&lt; 8) | 1 for down.</summary>
    public static void Event(int iRaw)
    {
        s_events.Enqueue(iRaw);
    }

    /// <summary>Queues a press of a button: its down event, then its up event.</summary>
    public static void Press(int iButtonID)
    {
        Event((iButtonID << 8) | 1);
        Event(iButtonID << 8);
    }

    /// <summary>Button events not read yet.</summary>
    public static int Pending
    {
        get { return s_events.Count; }
    }

    public static bool CheckService()
    {
        return true;
    }

    public void Start(string szDeveloperKey)
    {
    }

    public void Stop()
    {
    }

    public int GetStatus()
    {
        return 2;
    }

    public int GetTurnValue()
    {
        return Turn;
    }

    public int GetSpeedValue()
    {
        return Speed;
    }

    public int GetHWMagnetResist()
    {
        return MagnetResist;
    }

    public int GetButtonEvent()
    {
        return s_events.Count > 0 ? s_events.Dequeue() : 0;
    }

    public string GetBikeID()
    {
        return BikeId;
    }

    public void SetMagnetResist(int iResist)
    {
        MagnetResist = iResist;
    }

    public void SWControlMagnetResist(bool bEnable)
    {
        SoftwareResist = bEnable;
    }

    public void ClearAllButtonEvent()
    {
        s_events.Clear();
    }

    public object GetIAccountPersist()
    {
        return null;
    }
}

// The player's part with a bike: the start behind the bike gate, and presses that wait until the
// game has read them.
public static class BikeRun
{
    /// <summary>From the start to the LOGIN screen with the bike double registered: no lobby dialog.</summary>
    public static void SignInOnBike(this GameRun game)
    {
        game.Start();
        game.UntilScreen(eGUIType.LOGIN);
    }

    /// <summary>Presses a handlebar button and runs until the game has read it and acted on it.</summary>
    public static void Press(this GameRun game, int iButtonID)
    {
        BikeDouble.Press(iButtonID);
        game.Until(() => BikeDouble.Pending == 0, 2f, "the bike's button events read");
        game.Run(0.1f);
    }
}
