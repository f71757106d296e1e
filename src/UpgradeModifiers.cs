/*
 * Harmony postfixes that rescale the per-level gain in armor, damage and max durability by a
 * percentage setting, leaving quality-1 values unchanged. Each one adds (multiplier/100 − 1) times
 * the per-level gain times (quality − 1) to the game's result. A setting of 100 changes nothing,
 * and values below 100 shrink the gain.
 */
using HarmonyLib;
using UnityEngine;

namespace FurtherUpgrades
{
    internal static class UpgradeModifiers
    {
        [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetArmor), new[] { typeof(int), typeof(float) })]
        private static class GetArmorPatch
        {
            private static void Postfix(ItemDrop.ItemData __instance, int quality, ref float __result)
            {
                if (Configs.EnableUpgradeModifiers.Value && Configs.ArmorUpgradeMultiplier.Value != 100)
                {
                    // For example, m_armorPerLevel 2, quality 4 and a setting of 150 add 3 × 2 ×
                    // 0.5 = 3 armor. A setting of 50 subtracts 3 instead.
                    __result += Mathf.Max(0, quality - 1) * __instance.m_shared.m_armorPerLevel * ((Configs.ArmorUpgradeMultiplier.Value / 100f) - 1f);
                }
            }
        }

        [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetDamage), new[] { typeof(int), typeof(float) })]
        private static class GetDamagePatch
        {
            private static void Postfix(ItemDrop.ItemData __instance, int quality, ref HitData.DamageTypes __result)
            {
                if (Configs.EnableUpgradeModifiers.Value && Configs.DamageUpgradeMultiplier.Value != 100 && quality > 1)
                {
                    HitData.DamageTypes damagesPerLevel = __instance.m_shared.m_damagesPerLevel;
                    // The per-level damage is scaled by the factor, 0.25 for a setting of 125, and
                    // then added to the result with quality − 1 as its count.
                    damagesPerLevel.Modify((Configs.DamageUpgradeMultiplier.Value / 100f) - 1f);
                    __result.Add(damagesPerLevel, quality - 1);
                }
            }
        }

        [HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetMaxDurability), new[] { typeof(int) })]
        private static class GetMaxDurabilityPatch
        {
            private static void Postfix(ItemDrop.ItemData __instance, int quality, ref float __result)
            {
                if (Configs.EnableUpgradeModifiers.Value && Configs.DurabilityUpgradeMultiplier.Value != 100)
                {
                    // Quality 1 or below adds nothing because of Max(0, …). For example,
                    // m_durabilityPerLevel 50, quality 3 and a setting of 200 add 2 × 50 × 1 =
                    // 100.
                    __result += Mathf.Max(0, quality - 1) * __instance.m_shared.m_durabilityPerLevel * ((Configs.DurabilityUpgradeMultiplier.Value / 100f) - 1f);
                }
            }
        }
    }
}
