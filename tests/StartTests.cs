/*
 * Drives the start screens through the engine test base: the Loading scene, the Menu's language,
 * party-type, exit and learning buttons, and the avatar. Each scene test stores or reads
 * PlayerPrefs, loads a scene, presses buttons by name, checks labels, and ends with
 * AssertNoErrors. The avatar tests save a texture through MemoryUtil and read it back, then check
 * that the Menu avatar is cut to a circle.
 */
using System.IO;
using PirraGameModel;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
    // The issue "The start": Loading, the Menu and its buttons, the avatar.
    public class StartTests : EngineTest
    {
        [Fact]
        public void LoadingStoresSystemLanguageAndOpensMenuAfterFiveSeconds()
        {
            Load("Loading");

            // The system language is written to prefs as soon as Loading is loaded, before any
            // time has passed.
            Assert.Equal(Application.systemLanguage.ToString(), PlayerPrefs.GetString(GeneralFunctionsAndConstants.LANGUAGE_KEY));
            // At 4.4 s the Menu is not there yet, and it must appear within the next 1.5 s, that
            // is, by 5.9 s.
            Run(4.4);
            Assert.Null(Engine.Find("MenuController"));
            Wait(() => Engine.Find("MenuController") != null, 1.5, "the Menu");
            // A short extra run lets the Menu's first frames execute before errors are checked.
            Run(0.05);
            AssertNoErrors();
        }

        [Fact]
        public void LanguageButtonRelabelsMenuInEnglishAndRussian()
        {
            // The Menu's labels follow the stored language, so it is set before the scene loads.
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");
            Assert.Equal("Play", Label("Play"));
            Assert.Equal("How to play", Label("Learning"));
            Assert.Equal("English", Label("Language"));

            // Each press flips the language between English and Russian, stores it in prefs and
            // relabels the buttons at once.
            Press("Language");
            Assert.Equal(GeneralFunctionsAndConstants.RUSSIAN, PlayerPrefs.GetString(GeneralFunctionsAndConstants.LANGUAGE_KEY));
            Assert.Equal("Играть", Label("Play"));
            Assert.Equal("Выход", Label("Exit"));
            Assert.Equal("Русский", Label("Language"));

            Press("Language");
            Assert.Equal(GeneralFunctionsAndConstants.ENGLISH, PlayerPrefs.GetString(GeneralFunctionsAndConstants.LANGUAGE_KEY));
            Assert.Equal("Play", Label("Play"));
            Assert.Equal("English", Label("Language"));
            AssertNoErrors();
        }

        [Fact]
        public void PartyTypeButtonSwitchesBetweenElevenAndTwentyOnePoints()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");
            // The default label shows the small party and its 11 points.
            Assert.Equal("Small party (11)", Label("PartyType"));

            Press("PartyType");
            // The press stores BIG_PARTY under the party-type key and switches the label to 21
            // points.
            Assert.Equal(GeneralFunctionsAndConstants.BIG_PARTY, PlayerPrefs.GetInt(GeneralFunctionsAndConstants.PARTY_TYPE_KEY));
            Assert.Equal("Big party (21)", Label("PartyType"));

            Press("PartyType");
            Assert.Equal(GeneralFunctionsAndConstants.SMALL_PARTY, PlayerPrefs.GetInt(GeneralFunctionsAndConstants.PARTY_TYPE_KEY));
            Assert.Equal("Small party (11)", Label("PartyType"));
            AssertNoErrors();
        }

        [Fact]
        public void ExitDialogNoClosesItAndYesQuits()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");

            Press("Exit");
            GameObject dialog = Engine.Find("InformationDialog");
            Assert.NotNull(dialog);
            Assert.Equal("Do you really want to exit?", Text(dialog, "CenterText"));
            // No closes the dialog without setting QuitRequested; a second Exit followed by Yes
            // sets it.
            Press("No");
            Assert.Null(Engine.Find("InformationDialog"));
            Assert.False(Engine.QuitRequested);

            Press("Exit");
            Press("Yes");
            Assert.True(Engine.QuitRequested);
            AssertNoErrors();
        }

        [Fact]
        public void LearningOpensTheSceneOfTheStoredLanguage()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");
            Press("Learning");
            Assert.NotNull(Engine.Find("LearningEnglish"));
            // Learning replaces the Menu rather than opening on top of it.
            Assert.Null(Engine.Find("MenuController"));

            Load("Menu");
            // Pressing Language after reloading switches the stored English to Russian, so
            // Learning now opens the Russian scene.
            Press("Language");
            Press("Learning");
            Assert.NotNull(Engine.Find("LearningRussian"));
            AssertNoErrors();
        }

        [Fact]
        public void MemoryUtilSavesAvatarPngAndLoadsItBack()
        {
            // Every pixel differs: red follows x/255, green follows y/255, blue alternates 0 and 1
            // by the parity of x+y, and alpha cycles 1, 0.8, 0.6 with x%3.
            Texture2D avatar = new Texture2D(MemoryUtil.avatarWidth, MemoryUtil.avatarHeight);
            for (int x = 0; x < avatar.width; x++)
            {
                for (int y = 0; y < avatar.height; y++)
                {
                    avatar.SetPixel(x, y, new Color(x / 255f, y / 255f, (x + y) % 2, 1 - (x % 3) * 0.2f));
                }
            }

            MemoryUtil.saveImageToMemory(avatar);
            // The file is AVATAR_NAME with ".png" in persistentDataPath.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, MemoryUtil.AVATAR_NAME + ".png")));
            Texture2D loaded = MemoryUtil.loadImageFromMemory(MemoryUtil.AVATAR_NAME);

            Assert.Equal(avatar.width, loaded.width);
            Assert.Equal(avatar.height, loaded.height);
            for (int x = 0; x < avatar.width; x++)
            {
                for (int y = 0; y < avatar.height; y++)
                {
                    Color a = avatar.GetPixel(x, y);
                    Color b = loaded.GetPixel(x, y);
                    // The sum of the four channel differences must stay under 0.01, which allows
                    // for rounding each channel to 8 bits.
                    Assert.True(Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.01f,
                        "pixel " + x + "," + y);
                }
            }
        }

        [Fact]
        public void MenuAvatarIsCutToACircle()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            Load("Menu");

            Texture2D avatar = Engine.Find("Avatar").GetComponent<SpriteRenderer>().sprite.texture;
            int last = avatar.width - 1;
            // All four corners lie outside the circle, so they must be fully transparent.
            foreach (Color corner in new Color[] { avatar.GetPixel(0, 0), avatar.GetPixel(last, 0), avatar.GetPixel(0, last), avatar.GetPixel(last, last) })
            {
                Assert.Equal(0f, corner.a);
            }
            // The centre must stay opaque, with its red channel at 1.
            Color centre = avatar.GetPixel(avatar.width / 2, avatar.height / 2);
            Assert.Equal(1f, centre.a);
            Assert.Equal(1f, centre.r);
            AssertNoErrors();
        }
    }
}
