/*
 * Caches the first two Rewired players in static fields and hooks static handlers to Rewired's
 * controller connect, disconnect and pre-disconnect events. Awake does this when the component
 * wakes, and ReInit repeats the same steps without needing a scene object. On a connect or a
 * disconnect, every active ButtonPromptScript is told to reload its buttons, so on-screen prompts
 * follow the current devices. The pre-disconnect handler only logs.
 */
using Rewired;
using UnityEngine;

public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Filled from Rewired player indices 0 and 1. Each Awake or ReInit call overwrites it, and it
    /// stays null until one of them runs.
    /// </summary>
    public static Player player1;
    public static Player player2;

    void Awake()
    {
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        // The handlers are static, so they keep firing after this object is destroyed. Each is
        // removed before it is added, so a scene load or ReInit never subscribes it twice.
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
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
        // FindObjectsOfType returns only active objects, so prompts on inactive objects keep their
        // old buttons until something else reloads them.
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

    /// <summary>
    /// Only logs here; the prompts are refreshed once the disconnect event itself fires.
    /// </summary>
    static void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    /// <summary>
    /// Removes and adds the handlers again, so each event keeps one subscription.
    /// </summary>
    public static void ReInit()
    {
        // Repeats Awake's steps but is static, so it can run with no ControllerManager in the
        // scene.
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        Debug.Log("Controller manager reinitialized");
    }
}
