using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PirraGameController;
using PirraGameModel;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the game as the host does: Scenes.Register(), LoadScene, Engine.Tick with real time.
    // Each test gets a fresh persistentDataPath and its own copy of the console, where the
    // engine logs the exceptions thrown by scripts.
    public abstract class EngineTest : IDisposable
    {
        protected const string Device = "TestPhone";

        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();
        private readonly string dataPath;

        protected EngineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Environment.SetEnvironmentVariable("DEVICE_MODEL", Device);
            Console.SetOut(TextWriter.Synchronized(log));
            Engine.QuitRequested = false;
            Scenes.Register();
        }

        public void Dispose()
        {
            Console.SetOut(console);
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
        }

        // The engine catches what scripts throw and logs it as an error: none may appear.
        protected void AssertNoErrors()
        {
            string[] errors = log.ToString().Split('\n').Where(line => line.StartsWith("Error:")).ToArray();
            Assert.Empty(errors);
        }

        // A stored language, as the Loading scene leaves it for the rest of the program.
        protected static void StoreLanguage(string language)
        {
            PlayerPrefs.SetString(GeneralFunctionsAndConstants.LANGUAGE_KEY, language);
            LanguageManager.Instance().SetLanguage(language);
        }

        protected static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Run(0.05);
        }

        // Frames about every 20 ms with the real time passed, until done or the time is up.
        protected static bool RunUntil(Func<bool> done, double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(20);
                double now = clock.Elapsed.TotalSeconds;
                Engine.Tick((float)(now - last));
                last = now;
            }
            return true;
        }

        protected static void Run(double seconds)
        {
            RunUntil(() => false, seconds);
        }

        protected static void Wait(Func<bool> done, double seconds, string what)
        {
            Assert.True(RunUntil(done, seconds), what + " within " + seconds + " s");
        }

        // A frame for new dialogs to start, the click, a frame for what it does.
        protected static void Press(string button)
        {
            Run(0.05);
            Assert.True(Engine.Click(button), "no active button " + button);
            Run(0.05);
        }

        protected static string Label(string button)
        {
            return Engine.Find(button).GetComponentInChildren<Text>().text;
        }

        protected static string Text(string name)
        {
            return Engine.Find(name).GetComponent<Text>().text;
        }

        protected static string Text(GameObject parent, string child)
        {
            return parent.transform.Find(child).GetComponentInChildren<Text>().text;
        }

        protected static T Field<T>(object owner, string name)
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return (T)field.GetValue(owner);
        }

        protected static GameScript Game()
        {
            return Engine.Find("GameScript").GetComponent<GameScript>();
        }

        protected static GameModel Model(GameScript game)
        {
            return Field<GameModel>(game, "model");
        }

        protected static CardScript Script(string id)
        {
            return Engine.Find(id).GetComponent<CardScript>();
        }

        // Whether the card takes input now (the player's turn).
        protected static bool Enabled(string id)
        {
            return Field<bool>(Script(id), "inputEnabled");
        }

        protected static string SpriteOf(string id)
        {
            return Engine.Find(id).GetComponent<SpriteRenderer>().sprite.name;
        }

        protected static Vector3 Position(string id)
        {
            return Engine.Find(id).transform.position;
        }

        // A drag released 200 units above where it began: play the card.
        protected static void DragUp(string id)
        {
            Vector3 p = Position(id);
            Assert.True(Engine.Drag(id, p.x, p.y + 200));
        }

        protected static string[] Ids(System.Collections.Generic.IEnumerable<Card> cards)
        {
            return cards.Select(c => c.Id).ToArray();
        }
    }
}
