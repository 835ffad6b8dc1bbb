namespace Talmeria.Pizza
{
    /// <summary>
    /// A character's ability values, filled in by CharManager.Load. The defaults are neutral:
    /// weights 1, a thief takes every pizza it can, everything else 0 (no automatic pizza, no
    /// gem buckets, no time-out adjust).
    /// </summary>
    public class CharAbility
    {
        public float pizzaAddInterval = 0f;     // seconds between free pizzas; 0 or below turns it off
        public float gainGems = 0f;             // extra gem buckets in the obstacle rolls
        public int pizzaDefenceMin = int.MaxValue;  // pizzas a thief takes: Random.Range(min, max), exclusive max;
        public int pizzaDefenceMax = int.MaxValue;  // by default all, less the one PizzaGiveToNpc keeps
        public float jumpTimeWeight = 1f;       // player's hop time
        public float thiefJumpTimeWeight = 1f;  // thieves' hop time
        public float carSpeedWeight = 1f;       // car speed range
        public float gangJumpTimeWeight = 1f;   // gangs' hop time
        public float timeOutAdjust = 0f;        // seconds added to the idle time-out
    }
}
