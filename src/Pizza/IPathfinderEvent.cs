namespace Talmeria.Pizza
{
    /// <summary>
    /// Receiver of a Pathfinder search: gives the character to path from and takes the result.
    /// </summary>
    public interface IPathfinderEvent
    {
        CharBase GetCharBase();
        void OnPathfindComplete(Pathfinder pf);
    }
}
