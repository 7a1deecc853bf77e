using UnityEngine;

public class Const : MonoBehaviour {

    public const bool TESTING_MODE = false;
    public const bool TESTING_DEMO_VERSION = false;
    public const bool TESTING_SKIP_STORY = false;
    public const bool TESTING_SKIP_TUTORIAL = false;
    public const bool TESTING_DISABLE_FOG = false;
    public const bool TESTING_DISABLE_CONSUME_MANA = false;
    public const bool TESTING_DISABLE_GENERATE_MONSTER = false;
    public const bool TESTING_DISABLE_ITEM_REQ_LEVEL = false;
    public const bool TESTING_SHOW_LAND_MATERIAL = false;

    public const string DEFAULT_SPRITE_SHEET_NAME = "main_atlas";
    public const string MONSTER_SPRITE_SHEET_NAME = "monsters_atlas";
    public const string ITEM_SPRITE_SHEET_NAME = "items_atlas";
    public const string ANIMATION_SHEET_NAME = "anim_atlas";
    public const string STORE_SPRITE_SHEET_NAME = "store_atlas";
    public const string UI_SPRITE_SHEET_NAME = "ui_atlas";

    public const int INIT_PLAYER_MATERIALS      = 30;
    public const int INIT_PLAYER_MONEY          = 5000;
    public const int INIT_PLAYER_GEM            = 30;
    /// <summary>
    /// Money is capped at this value too; keeping every cap below int.MaxValue leaves room to add a
    /// payment before clamping without overflowing.
    /// </summary>
    public const int MAX_VALUE                  = 99999999;
    public const int MAX_MONEY                  = 99999999;
    public const int MAX_GEM                    = 999999;
    public const int MAX_CUSTOMERS              = 30;
    public const int MAX_GARBAGES               = 10;
    public const int MAX_REVIEWS                = 30;             // the max # of reviews per month
    public const int MAX_COMPANIONS             = 4;              // the max # of companions
    public const int MAX_MARKET_MATERIAL_PRODUCTS = 3;
    public const int MAX_REWARD_VIDEOS = 6;
    public const int MAX_DEAD_CUSTOMERS         = 20;             // the max # of dead customers that player can resurrect each time
    public const int RATE_BASE_VALUE            = 1000;
    public const int MAX_QUESTS                 = 4;
    public const int MAX_BOSS_ITEM_LEVEL        = 5;              // the max level of boss item after enchanting + repairing + upgrading
    public const int MAX_TAVERN_MONSTERS = 3;
    public const int MAX_DAILY_REWARDS = 7;

    public const int MAX_PROTOTYPE_FAMILIARITY  = 3;

    /// <summary>
    /// All intervals below are in seconds, while the float durations further down are also seconds
    /// but used for UI timing.
    /// </summary>
    public const int SHOW_AD_INTERVAL           = 3600;           // 3600s = 1 hr
    public const int PROMOTION_TIME             = 180;
    public const int GENERATE_GARBAGE_INTERVAL  = 900;
    public const int GENERATE_MATERIAL_PRODUCT_INTERVAL = 7200;   // 7200 = 2hr
    public const int GENERATE_REWARD_VIDEO_INTERVAL = 3600;
    public const int GENERATE_QUEST_INTERVAL    = 14400;          // 14400 = 4hr
    public const int REFRESH_TAVERN_INTERVAL    = 14400;          // 14400 = 4hr
    public const int GENERATE_EVENT_INTERVAL    = 7200;           // 7200 = 2hr
    public const int GENERATE_STAMINA_INTERVAL  = 180;            // 180 = 3min

    public const float AUTO_HIDE_DIALOG_DURATION= 3f;
	
    public const float CLICKING_DURATION        = 0.3f;
    public const float LONG_PRESS_DURATION      = 0.5f;
    public const float TINY_DURATION            = 0.03f;
    public const float TINY_DURATION2           = 0.07f;
    public const float RESET_FLAG_DURATION      = 0.3f;
    public const float SCENE_TRANSITION_DURATION = 0.5f;

    public const string SERVER_SITE_URL = "http://studio.example/goblinxshop";
    public const string FB_PAGE_URL = "http://www.facebook.com/example.shop.page";

    public const int WALL_TYPE                  = 3;
    public const int PROMOTION_MONSTER_WAVES    = 3;

    /// <summary>
    /// Sorting orders are stored as 16-bit signed values, so this is the highest order a renderer
    /// can take; anything meant to draw above everything must use exactly this, not a larger
    /// number.
    /// </summary>
    public const int SORTING_ORDER_TOPMOST      = 32767;          // 2^15 - 1
    public const int SORTING_ORDER_FACTOR       = 100;

    public const string DEFAULT_FONT_NAME       = "slkscr";
    public const string DEFAULT_FONT_NAME_BOLD  = "slkscrb";
    public const float DEFAULT_FONT_LINE_SPACING = 1f;
    public const string DEFAULT_ASIA_FONT_NAME  = "OpenSansRegular";
    public const float DEFAULT_ASIA_FONT_LINE_SPACING = 0.88f;

    public const int EPIC_PREFIX_NAME_TOTAL = 20;             // the total number of epic prefix name

    /// <summary>
    /// Growth compounds per level: a stat of 100 becomes 140 at the next level and 196 at the one
    /// after, since each step multiplies by 1 + 0.4.
    /// </summary>
    public const float ITEM_NEXT_LEVEL_FACTOR   = 0.4f;       // next level stats = prev_level_stat * 1.4 (40% growth factor)
    /// <summary>
    /// Price compounds the same way with 1 + 0.5: a price of 200 becomes 300, then 450.
    /// </summary>
    public const float ITEM_NEXT_LEVEL_PRICE_FACTOR = 0.5f;   // next level price = price_for_current_level * 1.5 (50% price growth factor)
    public const float ITEM_NEXT_LEVEL_EXP_FACTOR = 0.4f;     // the growth rate of next level exp

    public const float DEAD_EXP_LEVEL_FACTOR    = 0.08f;

    /// <summary>
    /// Example: hire cost 1250 at level 3 costs 1250 + 1250 * 2 * 0.04 = 1350 to upgrade; at level
    /// 1 the extra part is zero.
    /// </summary>
    public const float COMPANION_LEVEL_COST_FACTOR = 0.04f;   // the cost to upgrade companion = hire_cost + (hire_cost * (current_level - 1) * 4%);
    /// <summary>
    /// Strength 5 gives 5 * 5 * 50 = 1250; cost grows with the square of strength, so doubling
    /// strength quadruples the cost.
    /// </summary>
    public const int COMPANION_COST_BASE = 50;                // companion hire cost = strength^2 * 50 (base amount for cost calculation)

    /// <summary>
    /// Enchanting level 3 costs 3 * 3 * 100 = 900; level 0 costs nothing.
    /// </summary>
    public const int ENCHANT_PAYMENT            = 100;        // money that to enchant item = enchanting_lvl^2 * 100
    /// <summary>
    /// Durability level 4 costs 4 * 30 = 120, growing linearly unlike enchanting.
    /// </summary>
    public const int REPAIR_PAYMENT             = 30;         // money that to repair item = durability_lvl * 30

    public const float TILE_SIZE                = 1f;
    public const float PROMOTION_PRICE_FACTOR   = 0.5f;

    public const int GENERATE_MONSTER_LEVEL_OFFSET = 3;       // temporary friendly monster level offset

    /// <summary>
    /// Distances are measured in tiles; with TILE_SIZE at 1 a tile equals one world unit.
    /// </summary>
    public const float MELEE_HURT_MONSTER_MAX_DISTANCE      = 1.5f;   // allow <= 1.5 tile distance to deal damage to monster
    public const float BULLET_HURT_MONSTER_MAX_DISTANCE     = 0.8f;   // allow <= 0.8 tile distance to deal damage to monster

    /// <summary>
    /// These chances are percentages out of 100, not out of RATE_BASE_VALUE.
    /// </summary>
    public const int TAVERN_STRONGER_MONSTER_CHANCE         = 20; // 20% to get stronger monsters
    public const int TAVERN_SUPER_MONSTER_CHANCE            = 5;  // 5% to get super monsters

    /// <summary>
    /// A monster priced 500 per level at level 2 costs 500 * 2 * 0.4 = 400 to resurrect.
    /// </summary>
    public const float ADVENTURE_DEAD_PUNISH_FACTOR         = 0.4f; // spend 40% monster's price per level to resurrect a dead monster

    /// <summary>
    /// A level 3 depository holds 3 * 10 = 30 more.
    /// </summary>
    public const int DEPOSITORY_CAPAICTY_PER_LEVEL          = 10;   // capacity += level * 10

    public const int COMPREHEND_ITEM_CHANCE                 = 5;    // a 5% chance to comprehend an item when it's undergoing transformation

    /// <summary>
    /// Familiarity is capped by MAX_PROTOTYPE_FAMILIARITY, so this bonus tops out at 3 * 10% = 30%.
    /// </summary>
    public const float ITEM_EXTRA_QUALITY_PER_FAMILIAR      = 0.1f; // extra stats += prototype_familiarity * 10%
    public const float ITEM_TRANSFORM_EXTRA_FACTOR_MIN      = 0.05f;
    public const float ITEM_TRANSFORM_EXTRA_FACTOR_MAX      = 0.3f;

    public const int GEM_WORTH                              = 250;
    public const int DEAD_CUSTOMER_RESURRECT_GEM_FACTOR     = 10;
    /// <summary>
    /// Reputation 200 gives a weekly fee of 30 * 200 = 6000.
    /// </summary>
    public const int PROMOTION_REQ_MONEY_FACTOR             = 30;   // weekly fee = 30 * company_reputation

    public const int REFRESH_TAVERN_REQ_GEM_NUMBER          = 1;
    public const int INVITE_MONSTER_REQ_GEM_NUMBER          = 5;
    public const int INVITE_STRONGER_MONSTER_REQ_GEM_NUMBER = 30;
    public const int INVITE_SUPER_MONSTER_REQ_GEM_NUMBER    = 200;
    public const int RESTORE_STAMINA_REQ_GEM_NUMBER         = 10;

    public const int VIEW_VIDEO_AD_GEM_REWARD = 3;

    // ----------------------------------------------------------
    // constants used in the game scripts
    // ----------------------------------------------------------
    public enum Command {
        Follow,
        Fight,
        Hold,
        Absolute,
    }

    public enum CraftingItemType {
        /// <summary>
        /// Unknown is first so a default-initialised value is 0 and reads as unset; the same holds
        /// for Direction and ElementalType.
        /// </summary>
        Unknown,
        BuildingItem,
        EnchantingItem,
        RepairingItem,
        UpgradingItem,
        DiyingItem
    }

    public enum Direction {
        Unknown,
        None = Unknown,
        Left,
        Right,
        Down,
        Up
    }

    public enum ElementalType {
        Unknown,
        Fire,
        Ice,
        Lightning,
        Poison
    }

    public enum Language {
        /// <summary>
        /// Total is a count sentinel, not a language; it must stay last so its value equals the
        /// number of real languages, and new languages go before it.
        /// </summary>
        English, TraditionalChinese, SimpleChinese, Total
    }

    // developer-mode test keys (TheEndScene.detectKeyCode)
    public static class KeyCode {
        public const UnityEngine.KeyCode test0 = UnityEngine.KeyCode.Alpha0, test1 = UnityEngine.KeyCode.Alpha1,
            test2 = UnityEngine.KeyCode.Alpha2, test3 = UnityEngine.KeyCode.Alpha3;
    }
}
