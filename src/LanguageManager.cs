/*
 * A lazily created single instance picks one of two fixed string tables and answers lookups by
 * key. The language preference is read only when the instance is created, so a later change to
 * that preference matters only once SetLanguage is called. getString falls back to the key itself
 * when the table lacks it.
 */
using System.Collections.Generic;
using UnityEngine;

using PirraGameModel;

/// <summary>
/// The game's texts in English and Russian. The language comes from PlayerPrefs LANGUAGE_KEY:
/// English for "English", Russian for any other value.
/// </summary>
public class LanguageManager
{
    /// <summary>
    /// Created by the first Instance() call and reused by every later call.
    /// </summary>
    private static LanguageManager instance;

    /// <summary>
    /// Both tables hold the same 34 keys. Switching language changes every text while callers keep
    /// using the same keys.
    /// </summary>
    private static readonly Dictionary<string, string> english = new Dictionary<string, string>
    {
        { "bot", "Bot" },
        { "information_dialog_header", "Information" },
        { "exit_text", "Do you really want to exit?" },
        { "yes", "Yes" },
        { "no", "No" },
        { "play", "Play" },
        { "online", "Online" },
        { "wifi", "Wi-Fi" },
        { "how_to_play", "How to play" },
        { "exit", "Exit" },
        { "english", "English" },
        { "russian", "Russian" },
        { "big_party", "Big party (21)" },
        { "small_party", "Small party (11)" },
        { "cancel", "Cancel" },
        { "tap_on_found_server", "Tap on a found game to join it" },
        { "has_left_game", "has left the game" },
        { "pause", "Pause" },
        { "end_of_party", "End of the round" },
        { "end_of_game", "End of the game" },
        { "next_party", "Next round" },
        { "new_game", "New game" },
        { "allow", "Allow" },
        { "deny", "Deny" },
        { "wants_to_join", "wants to join the game" },
        { "waiting_for_player", "Waiting for a player..." },
        { "bot_difficulty", "Bot difficulty" },
        { "easy", "Easy" },
        { "normal", "Normal" },
        { "hard", "Hard" },
        { "create", "Create a game" },
        { "join", "Join a game" },
        { "round", "Round" },
        { "result", "Result" },
    };

    private static readonly Dictionary<string, string> russian = new Dictionary<string, string>
    {
        { "bot", "Бот" },
        { "information_dialog_header", "Информация" },
        { "exit_text", "Вы действительно хотите выйти?" },
        { "yes", "Да" },
        { "no", "Нет" },
        { "play", "Играть" },
        { "online", "Онлайн" },
        { "wifi", "Wi-Fi" },
        { "how_to_play", "Как играть" },
        { "exit", "Выход" },
        { "english", "Английский" },
        { "russian", "Русский" },
        { "big_party", "Большая партия (21)" },
        { "small_party", "Малая партия (11)" },
        { "cancel", "Отмена" },
        { "tap_on_found_server", "Нажмите на найденную игру, чтобы присоединиться" },
        { "has_left_game", "покинул игру" },
        { "pause", "Пауза" },
        { "end_of_party", "Конец раунда" },
        { "end_of_game", "Конец игры" },
        { "next_party", "Следующий раунд" },
        { "new_game", "Новая игра" },
        { "allow", "Разрешить" },
        { "deny", "Отклонить" },
        { "wants_to_join", "хочет присоединиться к игре" },
        { "waiting_for_player", "Ожидание игрока..." },
        { "bot_difficulty", "Сложность бота" },
        { "easy", "Легко" },
        { "normal", "Средне" },
        { "hard", "Сложно" },
        { "create", "Создать игру" },
        { "join", "Присоединиться" },
        { "round", "Раунд" },
        { "result", "Счёт" },
    };

    /// <summary>
    /// Refers to one of the two static tables itself, not to a copy of it.
    /// </summary>
    private Dictionary<string, string> strings;

    private LanguageManager()
    {
        // The preference is read only here, since Instance() keeps returning this object
        // afterwards.
        SetLanguage(PlayerPrefs.GetString(GeneralFunctionsAndConstants.LANGUAGE_KEY));
    }

    public static LanguageManager Instance()
    {
        if (instance == null)
        {
            instance = new LanguageManager();
        }

        return instance;
    }

    public void SetLanguage(string language)
    {
        // The comparison is exact and case-sensitive. Any value other than ENGLISH selects the
        // Russian table.
        if (language == GeneralFunctionsAndConstants.ENGLISH)
        {
            strings = english;
        }
        else
        {
            strings = russian;
        }
    }

    // An unknown key is returned as it is.
    public string getString(string key)
    {
        string value;

        // Example: with the English table, "round" gives "Round", and with the Russian one the
        // same key gives its Russian text.
        if (strings.TryGetValue(key, out value))
        {
            return value;
        }

        return key;
    }
}
