// The menu's part: a fresh world, scene "menu" with a PlayerData, the player's choices, then scene "game".
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Launcher
{
    public static void Start(GameRegime regime, int level, CarType car)
    {
        // Static fields go back to their first values on every start, so state left in them by an
        // earlier run does not carry over.
        ResetGameStatics();
        Engine.Reset();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "game") GameScene.Build();
            else new GameObject("PlayerData").AddComponent<PlayerData>();
        };
        SceneManager.LoadScene("menu");
        Engine.Frame();

        PlayerData.GameRegime = regime;
        PlayerData.missionLevel = level;
        if (regime == GameRegime.Free)
        {
            // In free ride only the car of the chosen type is marked current and every other car
            // is cleared; in a mission the saved choice stands.
            foreach (var playerCar in PlayerData.instance.playerCars) playerCar.current = playerCar.type == car;
        }
        PlayerData.instance.SaveData();
        SceneManager.LoadScene("game");
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>
    /// Filled on the first call only, so it holds the values just after the class constructors ran,
    /// and later calls only restore them.
    /// </summary>
    static Dictionary<FieldInfo, object> firstValues;

    /// <summary>The game's static fields back to their first values, as in a newly started player.</summary>
    static void ResetGameStatics()
    {
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            foreach (var type in typeof(GameManager).Assembly.GetTypes().Concat(new[] { typeof(MIBEVO_Show), typeof(GMHZ_Show) }))
            {
                // Static fields of an open generic type cannot be read without type arguments, so
                // such types are skipped.
                if (type.IsGenericTypeDefinition) continue;
                // Running the static initializer first makes the recorded values its results.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                // Constants and readonly fields are neither recorded nor restored.
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = f.GetValue(null);
            }
        }
        foreach (var pair in firstValues) pair.Key.SetValue(null, pair.Value);
    }
}
