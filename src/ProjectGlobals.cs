/*
 * Static settings shared across scenes: whether the game is live, which gates the player's death,
 * the brain names, and a scene order with a loop flag and index.
 */
using UnityEngine;

public class ProjectGlobals 
{
    public static bool playGame;
    public static string organismName;
    public static string[] brainNames = new string[] { "Organism(S15)", "Organism(S16)", "Organism(S28)" };

    public static string[] sceneOrder =
    {
        "observeSceneBP",
        "observeSceneNEAT",
        "observeSceneBoth",
        "trainingSceneNEAT(single)",
        "trainingSceneNEAT(group)(Async)"
    };

    public static bool loopScenes = false;
    public static int loopIndex = 0;
    
}
