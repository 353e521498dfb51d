namespace CrosswordHost
{
    public static class HomeSection
    {
        public static void Build(SceneParts scene)
        {
        }
    }
}
