/*
 * Public logging entry points that forward to LoggerUtilities_Android. A null array of system IDs
 * becomes an empty one before it crosses to native code, and log_raw puts a non-empty tag in front
 * of the message.
 */
using System;
using UnityEngine;

public class LoggerUtilities
{
    public static void set_log_level(LogLevel level)
    {
        LoggerUtilities_Android.set_log_level(level);
    }
    
    public static void log_msg(LogLevel level, string system, string message, UnityEngine.Object context = null)
    {
        LoggerUtilities_Android.log_msg(level, system, message, context);
    }
    
    /// <summary>
    /// A non-empty tag gives "tag: message" and is also passed on separately; an empty tag leaves
    /// the message as it is.
    /// </summary>
    public static void log_raw(string message, string tag="", LogLevel level = LogLevel.LogVerbose)
    {
        if (string.IsNullOrEmpty(tag) == false)
        {
            message = tag + ": " + message;
        }
        LoggerUtilities_Android.log_raw(level, message, tag);
    }
    
    public static void enable_system_logging(string[] system_ids)
    {
        if(system_ids == null)
        {
            system_ids = new string[0];
        }
        
        LoggerUtilities_Android.enable_system_logging(system_ids);
    }
    
    public static void disable_system_logging(string[] system_ids)
    {   
        if(system_ids == null)
        {
            system_ids = new string[0];
        }
        
        LoggerUtilities_Android.disable_system_logging(system_ids);
    }
}
