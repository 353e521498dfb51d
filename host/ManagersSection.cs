namespace CrosswordHost
{
    public static class ManagersSection
    {
        public static void Build(SceneParts scene)
        {
        }
    }
}
