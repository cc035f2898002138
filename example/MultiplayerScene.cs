using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Multiplayer" scene as it holds its objects: the network manager and its transport, the dedicated server's
/// bootstrap (which acts only in batch mode), the relay connector, the lobby (a network object) with its panel, and
/// the mode panel whose buttons the mode manager wires itself.
/// </summary>
public static class MultiplayerScene
{
    public static void Build()
    {
        var scene = new SceneBuilder();
        SceneBuilder.Add<NetworkManager>(SceneBuilder.Add<UnityTransport>(scene.Object("NetworkManager")).gameObject);
        SceneBuilder.Add<ServerBootstrap>(scene.Object("ServerBootstrap"));
        SceneBuilder.Add<RelayConnectorModern>(scene.Object("RelayConnector"));

        var panel = scene.Object("LobbyPanel", active: false);
        var lobby = scene.Object("LobbyManager");
        SceneBuilder.Add<NetworkObject>(lobby);
        SceneBuilder.Add<LobbyManager>(lobby, new { lobbyPanel = panel, playersReadyText = FirstScreen.Text(scene, panel, "PlayersReadyText") });

        var modes = scene.Object("ModePanel");
        Button Mode(string name) => SceneBuilder.Add<Button>(scene.Object(name, modes));
        SceneBuilder.Add<MultiplayerModeManager>(modes, new
        {
            modePanel = modes,
            classicButton = Mode("ClassicButton"),
            teamButton = Mode("TeamButton"),
            deathmatchButton = Mode("DeathmatchButton"),
            nextButton = Mode("NextButton"),
        });
        scene.Wake();
    }
}
