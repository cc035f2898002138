// Stand-in for UnityEngine.SceneManagement (the engine does not run here): scenes are not written, whoever drives the engine builds their objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public static bool operator ==(Scene a, Scene b) => a.name == b.name && a.buildIndex == b.buildIndex;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => HashCode.Combine(name, buildIndex);
    }

    public static class SceneManager
    {
        static List<string> buildScenes;
        static Scene active;
        static readonly List<(Scene scene, AsyncOperation operation)> pending = new List<(Scene, AsyncOperation)>();

        /// <summary>The scenes in build order, from the game's BuildSettings.txt (one scene name a line) beside the program.</summary>
        static List<string> BuildScenes
        {
            get
            {
                if (buildScenes == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "BuildSettings.txt");
                    buildScenes = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList() : new List<string>();
                }
                return buildScenes;
            }
        }

        public static Scene GetActiveScene()
        {
            if (active.name == null) active = ByIndex(0);
            return active;
        }

        static Scene ByIndex(int index) => new Scene(index >= 0 && index < BuildScenes.Count ? BuildScenes[index] : "Scene" + index, index);
        /// <summary>
        /// An unknown name gives buildIndex -1 and still loads as the active scene; Unity logs an
        /// error and loads nothing.
        /// </summary>
        static Scene ByName(string name) => new Scene(name, BuildScenes.IndexOf(name));

        /// <summary>
        /// mode is ignored in all four overloads, so an Additive load replaces the scene as Single
        /// does.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(ByName(sceneName));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(ByIndex(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(ByName(sceneName));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(ByIndex(sceneBuildIndex));

        static AsyncOperation Queue(Scene scene)
        {
            var operation = new AsyncOperation();
            operation.finished = () => !pending.Any(p => p.operation == operation);
            pending.Add((scene, operation));
            return operation;
        }

        /// <summary>Loads the scenes asked for during the frame: every object not kept by DontDestroyOnLoad goes, then the scene's builder runs.</summary>
        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                var (scene, operation) = pending[0];
                foreach (var go in Engine.objects.Where(o => o.transform.parent == null && o.scene != Engine.dontDestroyScene && o.scene != Engine.assetScene).ToList())
                {
                    Engine.DestroyNow(go);
                }
                active = scene;
                if (Engine.SceneBuilders.TryGetValue(scene.name, out var build)) build();
                pending.RemoveAt(0);
                Debug.Log($"Scene loaded: {scene.name}");
                operation.onCompleted?.Invoke(operation);
            }
        }

        internal static void ResetScenes()
        {
            pending.Clear();
            active = default;
        }
    }
}
