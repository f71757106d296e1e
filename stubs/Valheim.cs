// Stand-in for the game's own classes (Valheim): a plain replacement with the members that the mod uses
// and a host needs to set them up. Each method that the mod patches computes the game's value and
// carries NoInlining, so that a patch is never lost to code inlined before the plugin loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Skills
{
    public enum SkillType
    {
        None,
        Swords,
        Knives,
        Clubs,
        Polearms,
        Spears,
        Axes,
        Bows,
        Crossbows,
        ElementalMagic,
        BloodMagic,
        Unarmed,
        Pickaxes
    }
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;

        public void Add(DamageTypes other, float multiplier = 1f)
        {
            m_damage += other.m_damage * multiplier;
            m_blunt += other.m_blunt * multiplier;
            m_slash += other.m_slash * multiplier;
            m_pierce += other.m_pierce * multiplier;
            m_chop += other.m_chop * multiplier;
            m_pickaxe += other.m_pickaxe * multiplier;
            m_fire += other.m_fire * multiplier;
            m_frost += other.m_frost * multiplier;
            m_lightning += other.m_lightning * multiplier;
            m_poison += other.m_poison * multiplier;
            m_spirit += other.m_spirit * multiplier;
        }

        public void Modify(float multiplier)
        {
            DamageTypes original = this;
            this = default;
            Add(original, multiplier);
        }

        public float GetTotalDamage()
        {
            return m_damage + m_blunt + m_slash + m_pierce + m_chop + m_pickaxe + m_fire + m_frost + m_lightning + m_poison + m_spirit;
        }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        InvokeRepeating(nameof(SlowUpdate), 1f, 1f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SlowUpdate()
    {
        // The game checks here whether the item should despawn or merge with another; no item does.
    }

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetArmor(int quality, float worldLevel)
        {
            return m_shared.m_armor + Math.Max(0, quality - 1) * m_shared.m_armorPerLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HitData.DamageTypes GetDamage(int quality, float worldLevel)
        {
            HitData.DamageTypes damages = m_shared.m_damages;
            damages.Add(m_shared.m_damagesPerLevel, quality - 1);
            return damages;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetMaxDurability(int quality)
        {
            return m_shared.m_maxDurability + Math.Max(0, quality - 1) * m_shared.m_durabilityPerLevel;
        }

        public enum ItemType
        {
            None,
            Material,
            OneHandedWeapon,
            Bow,
            Shield,
            Helmet,
            Chest,
            Legs,
            Shoulder,
            Tool,
            TwoHandedWeapon,
            Torch,
            TwoHandedWeaponLeft
        }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType;
            public Skills.SkillType m_skillType;
            public int m_maxQuality = 1;
            public float m_armor;
            public float m_armorPerLevel;
            public float m_maxDurability;
            public float m_durabilityPerLevel;
            public HitData.DamageTypes m_damages;
            public HitData.DamageTypes m_damagesPerLevel;
        }
    }
}

public class Piece
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public int m_amountPerLevel;
        public bool m_recover;
        public bool m_upgraderResource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetAmount(int qualityLevel)
        {
            return qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel;
        }
    }
}

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public class Recipe
{
    public ItemDrop m_item;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
    public bool m_requireOnlyOneIngredient;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CraftingStation GetRequiredStation(int quality)
    {
        return m_craftingStation;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetRequiredStationLevel(int quality)
    {
        return Math.Max(1, m_minStationLevel) + quality - 1;
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        foreach (GameObject item in m_items)
        {
            ItemDrop itemDrop = item.GetComponent<ItemDrop>();
            if (itemDrop != null)
            {
                itemDrop.m_itemData.m_dropPrefab = item;
            }
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public GameObject GetItemPrefab(string name)
    {
        // This scans m_items by name, so it finds items added before or after Awake. The game
        // looks names up in a table it fills in Awake.
        return m_items.FirstOrDefault(x => x.name == name);
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;

    private void Awake()
    {
        // Any Player that wakes becomes the local player in this stub, unlike the game, which sets
        // it through SetLocalPlayer when spawning.
        m_localPlayer = this;
    }

    private void OnDestroy()
    {
        if (m_localPlayer == this)
        {
            m_localPlayer = null;
        }
    }
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    private bool m_visible;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static bool IsVisible()
    {
        return instance != null && instance.m_visible;
    }

    public void Show()
    {
        m_visible = true;
        UpdateCraftingPanel(false);
    }

    public void UpdateCraftingPanel(bool focusView)
    {
        // The local player knows every recipe that makes an item.
        if (Player.m_localPlayer != null && ObjectDB.instance != null)
        {
            UpdateRecipeList(ObjectDB.instance.m_recipes.Where(x => x.m_item != null).ToList());
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRecipeList(List<Recipe> recipes)
    {
        // The game fills the panel's list with these recipes; there is nothing to draw here.
    }
}
