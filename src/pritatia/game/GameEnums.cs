/*
 * The game's tags: enemy kinds (the first three index the spawners' prefab and particle lists),
 * enemy body parts (indexing BodyCoords), weapons, the virtual controller's buttons and states,
 * virtual-mouse moves, target directions, sensor layouts and NEAT brain layouts.
 */
namespace pritatia.game
{
    public enum EnemyTypes { Common, Heavy, Wizard, Random, NULL }

    public enum EnemyParts { Head, Torso, Back }

    public enum WeaponType { Gun, Sword }

    public enum ButtonState { Neutral, Pressed, Down, Held, Released }

    // Total counts the controller's six buttons (VirtualController.actions), so LateUpdate
    // returns each released one to Neutral; the companions jump on 4 and fire on 5.
    public enum ButtonType { Left, Right, Up, Down, Attack_One, Attack_Two, Total }

    public enum ControlType { Keypad }

    public enum vMouseMove { NULL, Neg, Pos }

    public enum RelativeDirX { Left, Right, NULL }

    public enum RelativeDirY { Up, Down, NULL }

    public enum SensoryStructure { Raycast, Mixed }

    public enum BrainType { SIXTERRAIN_SIXSLICE_LOF_LOFDIST }
}
