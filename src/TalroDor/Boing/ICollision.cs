namespace TalroDor.Boing
{
    public interface ICollision
    {
        /// <summary>
        /// The player touched this; true when the touch kills the player.
        /// </summary>
        bool DOOnTriggerEnter();
    }
}
