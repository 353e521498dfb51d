namespace CrosswordHost
{
    public static class PlaySection
    {
        public static void Build(SceneParts scene)
        {
        }
    }
}
