using Rewired;
using UnityEngine;

/// <summary>
/// Holds the two Rewired players as statics so any script can read input without a reference to
/// this component.
/// </summary>
public class ControllerManager : MonoBehaviour
{
    public static Player player1;
    public static Player player2;

    void Awake()
    {
        // Player index 0 is player one and index 1 is player two; other scripts rely on this
        // order.
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        // The handlers are static, so they keep firing after this object is destroyed.
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        Debug.Log("Controller manager initialized");
    }

    static void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);

        //Refresh prompts
        ButtonPromptScript[] prompts = UnityEngine.Object.FindObjectsOfType<ButtonPromptScript>();
        foreach (ButtonPromptScript i in prompts)
        {
            i.ReloadButtons();
        }
    }

    static void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);

        //Refresh prompts
        ButtonPromptScript[] prompts = UnityEngine.Object.FindObjectsOfType<ButtonPromptScript>();
        foreach (ButtonPromptScript i in prompts)
        {
            i.ReloadButtons();
        }
    }

    static void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    /// <summary>
    /// Adds the handlers again without removing them first, so each call adds another subscription
    /// for each event.
    /// </summary>
    public static void ReInit()
    {
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        Debug.Log("Controller manager reinitialized");
    }
}
