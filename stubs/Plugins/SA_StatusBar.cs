// Stands in for the plug-in's SA_StatusBar: the on-screen status line, here only its text.
public static class SA_StatusBar
{
    public static string text;
}
