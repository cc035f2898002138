/*
 * Serializable data shapes for a payload holding an allocation with relay connection details: IP,
 * port and the raw byte arrays.
 */
using System;

[Serializable] public class MatchmakerPayload { public Allocation allocation; }
[Serializable] public class Allocation      { public ConnectionInfo connectionInfo; }
[Serializable]
public class ConnectionInfo
{
    public string ip;
    public int    port;

    public byte[] allocationIdBytes;
    public byte[] connectionData;
    public byte[] key;
    public byte[] serverConnectionData;
}
