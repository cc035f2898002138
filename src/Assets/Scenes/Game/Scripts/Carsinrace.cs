/*
 * Serializable record of one race entrant: its distance, whether it is the player, its name, its
 * AI controller, and whether and when it crossed the finish line.
 */
using System;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Carsinrace
{
    public float dist;                   
    public bool isplayer;                
    public string name;                  
    public AICar aicarScript;            
    public bool passedFinishline = false; 
    public float passedTime;               
}
