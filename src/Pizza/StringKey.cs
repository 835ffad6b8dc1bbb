/*
 * Lists the keys of the on-screen texts as an enum with no explicit values, so they number from 0
 * in declaration order: OPTION_LANGUAGE is 0 and PACKAGE_GOLD_ADD is 38.
 */
namespace Talmeria.Pizza
{
    /// <summary>
    /// Keys of the on-screen texts; StringTable.GetValue holds each key's text per language.
    /// </summary>
    public enum StringKey
    {
        OPTION_LANGUAGE,
        OPTION_MUTE,
        OPTION_RESTORE_PURCHASES,
        OPTION_SHADOW,
        OPTION_BATTERY,
        REWARD_CONTINUE,
        REWARD_EARN,
        REWARD_GACHA,
        REWARD_MARK,
        REWARD_TIME_GIFT,
        REWARD_TIME_ALARM,
        REWARD_LIKE_US,
        HOW_TO_PLAY,
        TOUCH_TO_PLAY,
        ALREADY_PURCHASED,
        NOTICE,
        EXIT,
        ARE_YOU_SURE,
        YES,
        NO,
        OK,
        NPC_HOLDUP,
        NPC_THIEF,
        CHAR_PRICE_COMMON,
        CHAR_PRICE_RARE,
        CHAR_PRICE_LEGEND,
        DAILY_GIFT,
        GET_CHARACTERS,
        FIRST_GIFT,
        LAST_CHANCE,
        INGAME_REC,
        AB_SPEED_UP,
        AB_GANG_SPEED_DOWN,
        AB_THIEF_SPEED_DOWN,
        AB_GET_MORE_PIZZA,
        AB_DEFENCE_PIZZA,
        AB_GET_MORE_GEMS,
        AB_CAR_SPEED_DOWN,
        /// <summary>
        /// Adding keys after this one keeps every existing key's number; inserting one earlier
        /// shifts all that follow.
        /// </summary>
        PACKAGE_GOLD_ADD
    }
}
