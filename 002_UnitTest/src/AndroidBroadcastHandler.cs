/*
 * Static bridge that forwards intent registration and broadcast calls to one Java plugin object.
 * The object is created on first use through the lazy Instance property and reused for every later
 * call.
 */
using UnityEngine;

public class AndroidBroadcastHandler
{
    private static AndroidJavaObject s_plugin = null;

    private static AndroidJavaObject Instance
    {
        get
        {
            if( s_plugin == null )
            {
                // The object returned by the Java class's static instance method is cached in
                // s_plugin, so the lookup runs again only while that cache is null.
                s_plugin = new AndroidJavaObject("com.dalratec.AndroidBroadcastHandler").CallStatic<AndroidJavaObject>("instance");
            }

            return s_plugin;
        }
    }

    /// <summary>
    /// Add an intent action that this app can receive.
    /// </summary>
    public static void add_intent_receiver(string intent_action, string target_game_object, string target_method, bool single_use = true)
    {
        // Call passes the arguments positionally, so their order must match the Java method's
        // parameters. single_use defaults to true.
        Instance.Call("add_intent_receiver", intent_action, target_game_object, target_method, single_use);
    }

    public static void broadcast_intent(string intent, string json_data)
    {
        Instance.Call("broadcast_intent", intent, json_data);
    }
}
