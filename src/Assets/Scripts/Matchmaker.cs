/*
 * Holds one join code in static state. RegisterHost overwrites it, and GetJoinCode returns it, or
 * an empty string before any host has registered.
 */
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Authentication;
using UnityEngine.SceneManagement;
using Unity.Netcode;

public static class Matchmaker
{
    public static void RegisterHost(string code)
    {
        joinCode = code;
        Debug.Log("📡 Host registered with join code: " + joinCode);
        
    }

    public static string GetJoinCode()
    {
        return joinCode;
    }

    private static string joinCode = "";
}
