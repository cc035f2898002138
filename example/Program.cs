using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GameBackend;

// The host's part: the game server stand-in on a free loopback port, the first screen's objects, and the
// frame loop, driven by the player's lines: type <object> <text>, click <object>, key <KeyCode>, wait <seconds>, quit.
string server = GameServer.Start(0);
Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
Console.WriteLine($"Game server stand-in at {server}");
TMP_Text.TextChanged += (text, value) => Console.WriteLine($"[{text.name}] {value}");
if (Application.isBatchMode) MultiplayerScene.Build(); // headless: the dedicated server, started by ServerBootstrap from the matchmaker payload
else FirstScreen.Build();

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    string read;
    while ((read = Console.ReadLine()) != null) lines.Add(read);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

const float frame = 1f / 30f;
string shown = "";
float busyUntil = 0f;
while (!Engine.QuitRequested)
{
    Engine.Step(frame);
    Thread.Sleep((int)(frame * 1000));
    string screen = Describe();
    if (screen != shown) Console.WriteLine(shown = screen);
    if (Time.unscaledTime < busyUntil) continue;
    if (!lines.TryTake(out string line))
    {
        if (lines.IsCompleted) break;
        continue;
    }
    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    string command = words.ElementAtOrDefault(0), name = words.ElementAtOrDefault(1), rest = words.ElementAtOrDefault(2) ?? "";
    switch (command)
    {
        case "type" when SceneBuilder.Find<TMP_InputField>(name) is TMP_InputField field:
            field.text = rest;
            break;
        case "click" when SceneBuilder.Find<Button>(name) is Button button:
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine($"{name} can't be clicked now");
            break;
        case "key" when Enum.TryParse(name, out KeyCode key):
            Input.PressKey(key);
            break;
        case "wait" when float.TryParse(name, out float seconds):
            busyUntil = Time.unscaledTime + seconds;
            break;
        case "quit":
            Application.Quit();
            break;
        case null:
            break;
        default:
            Console.WriteLine($"can't do '{line.Trim()}' (type <object> <text> | click <object> | key <KeyCode> | wait <seconds> | quit)");
            break;
    }
}
PlayerPrefs.Save();

// What the player sees: each active canvas with the fields to type into and the buttons to click.
static string Describe()
{
    var widgets = UnityEngine.Object.FindObjectsOfType<Selectable>()
        .GroupBy(w => w.transform.root.name)
        .Select(g => $"  {g.Key}: " + string.Join(", ", g.Select(w => (w is TMP_InputField ? "field " : "button ") + w.name)));
    return "Screen:\n" + string.Join("\n", widgets);
}
