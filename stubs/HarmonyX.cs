// Stand-in for HarmonyX, the Harmony fork that BepInEx ships: the two members that the mod calls and
// Lib.Harmony lacks, as extension members that hand on to Lib.Harmony.
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        extension(Harmony)
        {
            public static Harmony CreateAndPatchAll(Assembly assembly, string harmonyInstanceId)
            {
                Harmony harmony = new Harmony(harmonyInstanceId);
                harmony.PatchAll(assembly);
                return harmony;
            }
        }

        extension(Harmony harmony)
        {
            public void UnpatchSelf()
            {
                harmony.UnpatchAll(harmony.Id);
            }
        }
    }
}
