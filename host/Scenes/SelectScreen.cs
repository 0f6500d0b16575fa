namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// The character and stage select screen.
    /// </summary>
    public static class SelectScreen
    {
        public static void Build()
        {
        }
    }
}
